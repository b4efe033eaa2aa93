// Stand-in for the SMTP servers of Gmail, Rambler, Mail.ru and Yandex (port 587, STARTTLS, AUTH),
// started by ../run. Logins are checked against ../accounts, in any case; each accepted message is
// stored raw in $STUB_MAIL, after two lines that give the login and the TLS server name that the
// client asked for.
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');

const accounts = new Map(fs.readFileSync(path.join(__dirname, '../accounts'), 'utf8')
  .trim().split('\n').map((line) => line.split(' ')));
let stored = 0;

new SMTPServer({
  key: fs.readFileSync(path.join(__dirname, '../tls/key.pem')),
  cert: fs.readFileSync(path.join(__dirname, '../tls/cert.pem')),
  // Mono's SmtpClient offers only TLS 1.0 after STARTTLS.
  minVersion: 'TLSv1',
  ciphers: 'DEFAULT:@SECLEVEL=0',
  onAuth(auth, session, callback) {
    if (accounts.get(auth.username.toLowerCase()) !== auth.password) {
      return callback(new Error('Invalid login or password'));
    }
    callback(null, { user: auth.username });
  },
  onData(stream, session, callback) {
    const chunks = [Buffer.from(`X-Stub-Login: ${session.user}\r\nX-Stub-Server-Name: ${session.servername}\r\n`)];
    stream.on('data', (chunk) => chunks.push(chunk));
    stream.on('end', () => {
      const name = `${Date.now()}-${process.pid}-${++stored}.eml`;
      fs.writeFileSync(path.join(process.env.STUB_MAIL, name), Buffer.concat(chunks));
      callback();
    });
  },
}).listen(587, '127.0.0.1');
