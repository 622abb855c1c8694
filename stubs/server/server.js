// Stand-in for the game server, which cannot be had here: a plain socket.io server that seats
// devices in rooms and relays their rolls, moves and leaves, in the message format that
// MultiplayerHandler speaks. It does not track moves: a re-seated device gets the seats and the
// start positions. Settings: LUDO_SERVER_PORT (3000), LUDO_WAIT_SECONDS (30), LUDO_TURN_SECONDS (30).
// Typing "drop" on its standard input drops every connected socket, as a network fault would.
const http = require('http');
const { Server } = require('socket.io');
const crypto = require('crypto');

const port = Number(process.env.LUDO_SERVER_PORT || 3000);
const waitSeconds = Number(process.env.LUDO_WAIT_SECONDS || 30);
const turnSeconds = Number(process.env.LUDO_TURN_SECONDS || 30);
const io = new Server({ cors: { origin: '*' } });
const rooms = new Map();   // Key -> room
const seatOf = new Map();  // device id -> room Key

function stateOf(room) {
  const players = [...room.players].sort((a, b) => a.turn - b.turn).map((p) => ({
    HasLeft: p.hasLeft ? 'True' : 'False', IsWon: 'False', IsComputerPlayer: 'False', Rank: '0',
    Name: p.name, MyTurn: String(p.turn), Uid: p.did, IsFB: p.isFB, ProfileLink: p.profileLink, Live: '0',
    Token: Array.from({ length: room.tokenCount }, (_, id) => ({ Pos: '0', GlobalPos: '0', IsWin: false, Isdead: true, Id: String(id) })),
  }));
  return JSON.stringify({
    TotalPlayer: String(room.totalPlayer), CurrentTurn: '1', DiceValue: '1', TokenCount: String(room.tokenCount),
    IsOnline: 'True', GameState: room.state, PlayerWinCount: '0',
    PlayerLeftCount: String(room.players.filter((p) => p.hasLeft).length), Key: room.key,
    IsPrivate: room.isPrivate ? 1 : 0, TotalWaitingTime: waitSeconds, SecondsForWaiting: room.secondsLeft,
    Seconds: '0', Players: players,
  });
}

function newRoom(request) {
  const room = {
    key: crypto.randomBytes(4).toString('hex'), isPrivate: request.isPrivate === '1',
    totalPlayer: Number(request.totalPlayer), tokenCount: Number(request.tokenCount),
    state: 'Created', secondsLeft: waitSeconds, players: [],
  };
  rooms.set(room.key, room);
  room.countdown = setInterval(() => {
    room.secondsLeft -= 1;
    if (room.secondsLeft > 0) {
      io.to(room.key).emit('state', stateOf(room));
      return;
    }
    io.to(room.key).emit('timeout');
    dropRoom(room);
  }, 1000);
  return room;
}

function dropRoom(room) {
  clearInterval(room.countdown);
  rooms.delete(room.key);
  room.players.forEach((p) => seatOf.delete(p.did));
}

function roomFor(request) {
  if (request.isPrivate !== '1') {
    const waiting = [...rooms.values()].find((r) => !r.isPrivate && r.state === 'Created'
      && r.totalPlayer === Number(request.totalPlayer) && r.tokenCount === Number(request.tokenCount));
    return waiting || newRoom(request);
  }
  if (request.isCreator === '1') return newRoom(request);
  const room = rooms.get(request.roomJoineName);
  return room && room.state === 'Created' ? room : null;
}

function seat(request, socket) {
  const room = roomFor(request);
  if (!room) {
    socket.emit('timeout');
    return;
  }
  room.players.push({
    did: request.did, name: request.name, isFB: request.IsFB, profileLink: request.ProfileLink,
    turn: room.players.length + 1, socketId: socket.id, hasLeft: false,
  });
  seatOf.set(request.did, room.key);
  socket.join(room.key);
  console.log(`seated ${request.name} in ${room.key} (${room.players.length}/${room.totalPlayer})`);
  if (room.players.length < room.totalPlayer) {
    io.to(room.key).emit('state', stateOf(room));
    return;
  }
  clearInterval(room.countdown);
  room.state = 'Ready';
  io.to(room.key).emit('state', stateOf(room));
  // The first turn's timer, once the devices have loaded the Game scene.
  setTimeout(() => io.to(room.key).emit('timer', turnSeconds), 1000);
}

function reseat(room, did, socket) {
  room.players.find((p) => p.did === did).socketId = socket.id;
  socket.join(room.key);
  socket.emit('state', stateOf(room));
}

function leave(room, player, socket) {
  player.hasLeft = true;
  seatOf.delete(player.did);
  socket.to(room.key).emit('leave', JSON.stringify({ player: player.turn }));
  socket.leave(room.key);
  if (room.players.every((p) => p.hasLeft)) dropRoom(room);
}

io.on('connection', (socket) => {
  socket.emit('First');

  socket.on('did', (text) => {
    const request = JSON.parse(text);
    const room = rooms.get(seatOf.get(request.did));
    if (!room) seat(request, socket);
    else if (request.readyToStartNew === '0') reseat(room, request.did, socket);
    else socket.emit('resume');
  });

  socket.on('start', (text) => {
    const request = JSON.parse(text);
    const room = rooms.get(seatOf.get(request.did));
    if (room && request.resume === '1') {
      reseat(room, request.did, socket);
    } else if (room && room.state === 'Created') {
      socket.emit('SendCantStartNewGameToSocket');
    } else {
      if (room) leave(room, room.players.find((p) => p.did === request.did), socket);
      seat(request, socket);
    }
  });

  socket.on('die', (text) => {
    const move = JSON.parse(text);
    socket.to(move.key).emit('die', JSON.stringify({ die: Number(move.die), shouldSendOnlineData: false }));
  });

  socket.on('token', (text) => {
    const move = JSON.parse(text);
    socket.to(move.key).emit('token', JSON.stringify({ id: Number(move.id), shouldSendOnlineData: false }));
    io.to(move.key).emit('timer', turnSeconds);
  });

  socket.on('leave', (text) => {
    const request = JSON.parse(text);
    const room = rooms.get(request.key);
    const player = room && room.players.find((p) => p.turn === Number(request.PlayerID));
    if (player) leave(room, player, socket);
  });
});

process.stdin.on('data', (data) => {
  if (data.toString().trim() === 'drop') io.disconnectSockets(true);
});

const httpServer = http.createServer();
io.attach(httpServer);
httpServer.listen(port, '127.0.0.1');
console.log(`game server stand-in listening on 127.0.0.1:${port}`);
