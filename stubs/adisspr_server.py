#!/usr/bin/env python3
"""Small working stand-in for the tax portal's upload address,
https://adisspr.mfcr.cz/dpr/epo_podani?otevriFormular=1, which can't be reached from here.

Usage: adisspr_server.py PORT FOLDER

It listens on 127.0.0.1:PORT as the HTTP proxy that the program's run names in http_proxy: it
answers `CONNECT adisspr.mfcr.cz:443`, then speaks TLS as adisspr.mfcr.cz with a certificate from a
throwaway CA that it makes with openssl in FOLDER when it starts. It adds that CA to Mono's store
under XDG_CONFIG_HOME=FOLDER (cert-sync --user), so a run with that XDG_CONFIG_HOME trusts it and
nothing outside FOLDER changes.

A POST of a well-formed XML body is stored in FOLDER as upload-N.xml under a new number and answered
with <URL>https://adisspr.mfcr.cz/pmd/epo/formulare?nacteni=1&podani=N</URL>; a body that is not
XML gets 400.
"""
import http.server
import os
import ssl
import subprocess
import sys
import threading
from xml.etree import ElementTree

HOST = 'adisspr.mfcr.cz'
UPLOAD_PATH = '/dpr/epo_podani?otevriFormular=1'


def make_certificates(folder):
    ca, ca_key = os.path.join(folder, 'CA.pem'), os.path.join(folder, 'CA.key')
    cert, key = os.path.join(folder, 'server.pem'), os.path.join(folder, 'server.key')
    quiet = {'check': True, 'stdout': subprocess.DEVNULL, 'stderr': subprocess.DEVNULL}
    subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '2',
                    '-subj', '/CN=Throwaway test CA', '-keyout', ca_key, '-out', ca], **quiet)
    subprocess.run(['openssl', 'req', '-newkey', 'rsa:2048', '-nodes', '-days', '2', '-subj', '/CN=' + HOST,
                    '-addext', 'subjectAltName=DNS:' + HOST, '-addext', 'basicConstraints=CA:FALSE',
                    '-CA', ca, '-CAkey', ca_key, '-keyout', key, '-out', cert], **quiet)
    subprocess.run(['cert-sync', '--quiet', '--user', ca], env=dict(os.environ, XDG_CONFIG_HOME=folder), **quiet)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    return context


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_CONNECT(self):
        if self.path != HOST + ':443':
            self.send_error(502, 'Only ' + HOST + ':443 is served here')
            return
        self.send_response(200, 'Connection established')
        self.end_headers()
        # The tunnel's requests are handled on the TLS socket until it closes.
        Handler(self.server.tls.wrap_socket(self.connection, server_side=True), self.client_address, self.server)
        self.close_connection = True

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if self.path != UPLOAD_PATH:
            self.reply(404, 'text/plain', 'Not found')
            return
        try:
            ElementTree.fromstring(body)
        except ElementTree.ParseError as error:
            self.reply(400, 'text/plain', 'Not XML: %s' % error)
            return
        with self.server.lock:
            self.server.count += 1
            number = self.server.count
            with open(os.path.join(self.server.folder, 'upload-%d.xml' % number), 'wb') as stored:
                stored.write(body)
        self.reply(200, 'text/xml', '<URL>https://%s/pmd/epo/formulare?nacteni=1&amp;podani=%d</URL>' % (HOST, number))

    def reply(self, status, content_type, text):
        data = text.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', content_type + '; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    port, folder = int(sys.argv[1]), os.path.abspath(sys.argv[2])
    os.makedirs(folder, exist_ok=True)
    server = http.server.ThreadingHTTPServer(('127.0.0.1', port), Handler)
    server.tls, server.folder, server.lock, server.count = make_certificates(folder), folder, threading.Lock(), 0
    print('listening on 127.0.0.1:%d, files in %s' % (port, folder), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
