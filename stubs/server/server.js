// Stand-in for the game's web service (/fga/WebServiceModule/...) and its Socket.IO game server.
// Settings: GAME_SERVER_PORT (default 3002), GAME_ROUND_SECONDS (default 30). Listens on 127.0.0.1 only.
const http = require('http');
const { Server } = require('socket.io');
const users = require('./users.json');

const port = Number(process.env.GAME_SERVER_PORT || 3002);
const roundSeconds = Number(process.env.GAME_ROUND_SECONDS || 30);
const lastDevice = {};
const findUser = (key, value) => users.find(u => u[key] === value);

const services = {
  authenticateUser: f => {
    const user = findUser('userid', f.userid);
    if (!user) return { code: 'not_found' };
    if (user.password !== f.password) return { code: 'not_match' };
    if (user.is_blocked === '1') return { code: 'block' };
    lastDevice[user.userid] = f.device_id;
    return { code: 'success' };
  },
  getUserByUserid: f => findUser('userid', f.userid) || {},
  checkUserLoginInfo: f => ({ code: lastDevice[f.userid] === f.device_id ? 'success' : 'not_match' }),
  userInfoUpdate: f => {
    const user = findUser('ur_id', f.ur_id);
    if (!user) return { code: 'not_found' };
    user.user_status = f.user_status;
    return { code: 'success' };
  },
};

const server = http.createServer((req, res) => {
  const match = /^\/fga\/WebServiceModule\/(\w+)\/$/.exec(req.url);
  if (req.method !== 'POST' || !match || !services[match[1]]) {
    res.writeHead(404).end();
    return;
  }
  let body = '';
  req.on('data', chunk => { body += chunk; });
  req.on('end', () => {
    const fields = Object.fromEntries(new URLSearchParams(body)); // a repeated field keeps its last value
    console.log(match[1], JSON.stringify(fields));
    res.writeHead(200, { 'Content-Type': 'application/json' }).end(JSON.stringify(services[match[1]](fields)));
  });
});

const io = new Server(server);
io.on('connection', socket => {
  socket.on('joinRoom', data => socket.join(data.roomId));
  socket.on('NewLogin', data => socket.to(data.roomId).emit('NewLogin', data));
});

let slot = 0;
function playRound() {
  slot++;
  const end = new Date(Date.now() + roundSeconds * 1000);
  const game = sec => ({
    roomId: 'GreenChakri', data: '', draw_date: end.toISOString().slice(0, 10),
    draw_time: end.toTimeString().slice(0, 8), slote_id: String(slot), sec: String(sec),
  });
  const room = io.to('GreenChakri');
  let sec = roundSeconds;
  room.emit('GameStart', game(sec));
  const timer = setInterval(() => {
    sec--;
    if (sec > 0) {
      room.emit('Timer', game(sec));
      return;
    }
    clearInterval(timer);
    room.emit('GameEnd', game(0));
    const result = Math.floor(Math.random() * 10);
    const ex = ['', '', '2', '5'][Math.floor(Math.random() * 4)];
    setTimeout(() => {
      room.emit('GameResult', {
        roomId: 'GreenChakri', slote_id: String(slot), data: '', gm_id: '1',
        result_no: String(result), result_color: result % 2 ? 'red' : 'green', ex,
      });
      setTimeout(playRound, 2000);
    }, 3000);
  }, 1000);
}

server.listen(port, '127.0.0.1', () => {
  console.log(`listening on 127.0.0.1:${port}`);
  playRound();
});
