// Stand-in for the clinic server, which is another program: it only listens on PORT, serves a
// small page and reports failures the way the launcher reads them (LAUNCHER_START_FAILED CODE).
const http = require('http');
const port = /^\d+$/.test(process.env.PORT || '') ? Number(process.env.PORT) : 0;
if (port < 1 || port > 65535) {
  console.log('LAUNCHER_START_FAILED INVALID_PORT');
  process.exitCode = 1;
} else {
  http.createServer((req, res) => {
    res.writeHead(200, { 'Content-Type': 'text/html; charset=utf-8' });
    res.end('<!doctype html><title>El Mivovik VELMERIX</title><h1>El Mivovik VELMERIX</h1><p>Clinique</p>');
  }).on('error', e => {
    console.log('LAUNCHER_START_FAILED ' + e.code);
    process.exitCode = 1;
  }).listen(port, 'localhost', () => console.log('Clinic server listening on http://localhost:' + port + '/'));
}
