// Plain stand-in for the game's server of the online match: it pairs two players into a room and
// passes their events on, doing only what onlineManager's events need. Listens on 127.0.0.1, on
// the port of the PORT setting (default 3000).
const http = require('http');
const { Server } = require('socket.io');

// The roads of the online scene, by the names of their row objects, and the number of car kinds
// in their car pool.
const ROADS = ['carretera1', 'carretera2', 'carretera3', 'carretera4', 'carretera5'];
const CAR_KINDS = 3;

const httpServer = http.createServer();
const io = new Server(httpServer);
let waiting = null;
const roomOf = new Map();

function between(min, max) {
  return min + Math.floor(Math.random() * (max - min + 1));
}

io.on('connection', (socket) => {
  socket.emit('ID', { id: socket.id });
  io.emit('online', { online: io.sockets.sockets.size });

  socket.on('GetRooms', () => {
    if (waiting && waiting !== socket && waiting.connected) {
      const room = { host: waiting.id, guest: socket.id };
      for (const member of [waiting, socket]) {
        member.join(room.host);
        roomOf.set(member.id, room);
      }
      waiting = null;
      io.to(room.host).emit('AddToRoom', { AddToRoom: [room.host, room.guest] });
    } else {
      waiting = socket;
      socket.emit('Host');
    }
  });

  socket.on('CancelSearch', () => {
    if (waiting === socket) {
      waiting = null;
    }
  });

  socket.on('StartMatchInRoom', (hostId) => {
    const room = roomOf.get(socket.id);
    if (!room || room.host !== hostId) {
      return;
    }
    io.to(room.guest).emit('StartMatch', { StartMatch: room.guest });
    for (const carretera of ROADS) {
      const cars = {};
      for (let i = 1; i <= 4; i++) {
        cars['coche' + i] = between(0, CAR_KINDS - 1);
      }
      io.to(room.host).emit('spawncars', {
        id: room.host, carretera, distancia: between(10, 18), velocidad: between(3, 7), dir: between(0, 1), ...cars,
      });
    }
  });

  socket.on('UpdatePos', (pos) => {
    const room = roomOf.get(socket.id);
    if (room) {
      io.to(room.host).emit('SetPos', { ...pos, id: socket.id });
    }
  });

  socket.on('InstantiateObject', (data) => {
    const room = roomOf.get(socket.id);
    if (room) {
      io.to(room.host).emit('Instantiate', data);
    }
  });

  socket.on('win', (id) => {
    const room = roomOf.get(socket.id);
    if (room) {
      io.to(room.host).emit('won', { data: id });
    }
  });

  socket.on('lose', (id) => {
    const room = roomOf.get(socket.id);
    if (room) {
      io.to(room.host).emit('lost', { data: id });
    }
  });

  socket.on('disconnect', () => {
    if (waiting === socket) {
      waiting = null;
    }
    const room = roomOf.get(socket.id);
    if (room) {
      const other = room.host === socket.id ? room.guest : room.host;
      roomOf.delete(room.host);
      roomOf.delete(room.guest);
      io.to(other).emit('ForceWin', { ForceWin: other });
    }
    io.emit('online', { online: io.sockets.sockets.size });
  });
});

const port = Number(process.env.PORT || 3000);
httpServer.listen(port, '127.0.0.1', () => {
  console.log('game server stand-in listening on 127.0.0.1:' + port);
});
