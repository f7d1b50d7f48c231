// Stand-in for the vendor server that hands WipeRegUtility its Amazon SES keys; Node built-ins only.
// POST /api/email-credentials with the JSON of EmailCredentialRequest: for its one account it answers
// with KeyId and SKey encrypted as Utils.Decrypt reads them (AES-256-CBC, key = SHA-256 of the key
// text, Base64 of IV then cipher text); any other account gets 401. stubs/run sets VENDOR_PORT,
// VENDOR_CUSTOMER_ID, VENDOR_PASSWORD, VENDOR_KEY_TEXT, SES_KEY_ID and SES_SECRET_KEY.
const crypto = require('crypto');
const http = require('http');

const env = process.env;
const key = crypto.createHash('sha256').update(env.VENDOR_KEY_TEXT, 'utf8').digest();

function encrypt(text) {
  const iv = crypto.randomBytes(16);
  const cipher = crypto.createCipheriv('aes-256-cbc', key, iv);
  return Buffer.concat([iv, cipher.update(text, 'utf8'), cipher.final()]).toString('base64');
}

http.createServer((req, res) => {
  let body = '';
  req.on('data', (chunk) => { body += chunk; });
  req.on('end', () => {
    if (req.method !== 'POST' || req.url !== '/api/email-credentials') {
      res.writeHead(404).end();
      return;
    }
    let account = {};
    try { account = JSON.parse(body); } catch (e) { }
    if (String(account.customerID) !== env.VENDOR_CUSTOMER_ID || account.pwd !== env.VENDOR_PASSWORD) {
      res.writeHead(401).end();
      return;
    }
    res.writeHead(200, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify({ KeyId: encrypt(env.SES_KEY_ID), SKey: encrypt(env.SES_SECRET_KEY) }));
  });
}).listen(Number(env.VENDOR_PORT), '127.0.0.1');
