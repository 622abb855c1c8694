/*
 * Gives online tests a server process and extra socket clients. Server starts the node server
 * script on a free loopback port and hands that port to the game through an environment variable;
 * each Device connects a SocketIO client to it, queues every event it receives and emits
 * JSON-serialized messages such as the did handshake in Seat.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;

/// <summary>The game server stand-in, started by a test on a free port of this machine.</summary>
public sealed class Server : IDisposable
{
    readonly Process process;
    public readonly int port;

    public Server(int waitSeconds = 30)
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once so the server
        // can bind that port number.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string root = AppContext.BaseDirectory;
        // Climbs from the test output folder until the server script is found.
        while (!File.Exists(Path.Combine(root, "stubs/server/server.js")))
            root = Path.GetDirectoryName(root);
        ProcessStartInfo start = new ProcessStartInfo("node", Path.Combine(root, "stubs/server/server.js")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["LUDO_SERVER_PORT"] = port.ToString();
        start.Environment["LUDO_WAIT_SECONDS"] = waitSeconds.ToString();
        process = Process.Start(start);
        // Returns only after the server has written its first line.
        process.StandardOutput.ReadLine();
        // Set for this process too, since game settings are read from environment variables.
        Environment.SetEnvironmentVariable("LUDO_SERVER_PORT", port.ToString());
    }

    /// <summary>Drops every connected socket, as a network fault would.</summary>
    public void Drop() => process.StandardInput.WriteLine("drop");

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>Another device, played by a plain socket client.</summary>
public sealed class Device : IDisposable
{
    readonly SocketIOClient.SocketIO client;
    readonly ConcurrentQueue<(string name, string data)> received = new ConcurrentQueue<(string, string)>();
    public readonly string id;

    public Device(Server server, string id)
    {
        this.id = id;
        client = new SocketIOClient.SocketIO("http://127.0.0.1:" + server.port);
        // Every event is kept with its payload as text for Got and Room.
        client.OnAny((name, response) => received.Enqueue((name, response.ToString())));
        client.ConnectAsync().Wait();
        SpinWait.SpinUntil(() => client.Connected, 10000);
    }

    public void Emit(string name, object message) => client.EmitAsync(name, JsonConvert.SerializeObject(message)).Wait();

    /// <summary>The handshake that MultiplayerHandler sends from the menu.</summary>
    public void Seat(int players, int tokens, string isPrivate = "0", string isCreator = "1", string room = "") =>
        Emit("did", new { did = id, totalPlayer = players.ToString(), tokenCount = tokens.ToString(), name = id, IsFB = "1", ProfileLink = "/" + id + "/picture", readyToStartNew = "1", isPrivate, isCreator, roomJoineName = room });

    /// <summary>
    /// An empty part matches any payload.
    /// </summary>
    public bool Got(string name, string part = "") => received.Any(e => e.name == name && e.data.Contains(part));

    /// <summary>The room Key of the last state received.</summary>
    public string Room() => (string)Newtonsoft.Json.Linq.JObject.Parse(JsonConvert.DeserializeObject<string[]>(received.Last(e => e.name == "state").data)[0])["Key"];

    public void Dispose() => client.DisconnectAsync().Wait();
}
