// Stand-in for the Dpoch.SocketIO Unity client, over the SocketIOClient package: the members that
// MultiplayerHandler calls. Every event reaches its handler on the main thread, through the frame
// loop, never on the socket's thread.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Client = SocketIOClient.SocketIO;

namespace Dpoch.SocketIO
{
    public class SocketIOException : Exception
    {
        public SocketIOException(string message) : base(message) { }
    }

    public class SocketIOEvent
    {
        /// <summary>The event's arguments.</summary>
        public JArray Data { get; }
        public SocketIOEvent(JArray data) { Data = data; }
    }

    public class SocketIO
    {
        readonly Client client;
        Task sending = Task.CompletedTask;

        public event Action OnOpen;
        public event Action OnConnectFailed;
        public event Action OnClose;
        public event Action<SocketIOException> OnError;

        public bool IsAlive => client.Connected;

        public SocketIO(string url, int connectTimeoutMs, int pingTimeoutMs)
        {
            client = new Client(url, new SocketIOClient.SocketIOOptions
            {
                Reconnection = false,
                ConnectionTimeout = TimeSpan.FromMilliseconds(connectTimeoutMs),
            });
            client.OnConnected += (sender, e) => Engine.Post(() => OnOpen?.Invoke());
            client.OnDisconnected += (sender, reason) => Engine.Post(() => OnClose?.Invoke());
            client.OnError += (sender, message) => Engine.Post(() => OnError?.Invoke(new SocketIOException(message)));
        }

        public void On(string name, Action<SocketIOEvent> handler) =>
            client.On(name, response =>
            {
                JArray data = JArray.Parse(response.ToString());
                Engine.Post(() => handler(new SocketIOEvent(data)));
            });

        public void Connect() =>
            Task.Run(async () =>
            {
                try
                {
                    await client.ConnectAsync();
                }
                catch (Exception)
                {
                    Engine.Post(() => OnConnectFailed?.Invoke());
                }
            });

        public void Close() => sending = sending.ContinueWith(_ => client.DisconnectAsync()).Unwrap();

        /// <summary>Sends in the order of the calls.</summary>
        public void Emit(string name, string data) => sending = sending.ContinueWith(_ => client.EmitAsync(name, data)).Unwrap();
    }
}
