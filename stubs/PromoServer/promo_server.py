#!/usr/bin/env python3
# Stand-in for the cross-promotion server: answers the game's promotion XML address and the
# pictures the XML names, from the sample data folder beside this script. The game reaches it as an
# HTTP proxy (http_proxy=http://127.0.0.1:PORT), so requests carry absolute URLs; the host name is
# ignored and the path picks the file: /promotion -> promotion.xml, anything else -> that file.
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data')
TYPES = {'.xml': 'text/xml; charset=utf-8', '.png': 'image/png'}


class PromoHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        path = url.path
        if path == '/promotion':
            print('promotion xml for game', parse_qs(url.query).get('gid', ['?'])[0], flush=True)
            path = '/promotion.xml'
        file = os.path.normpath(os.path.join(DATA, path.lstrip('/')))
        if not file.startswith(DATA + os.sep) or not os.path.isfile(file):
            self.send_error(404)
            return
        with open(file, 'rb') as f:
            body = f.read()
        self.send_response(200)
        self.send_header('Content-Type', TYPES.get(os.path.splitext(file)[1], 'application/octet-stream'))
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        print('%s %s' % (self.command, self.path), flush=True)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = ThreadingHTTPServer(('127.0.0.1', port), PromoHandler)
    print('promo server on http://127.0.0.1:%d serving %s' % (port, DATA), flush=True)
    server.serve_forever()
