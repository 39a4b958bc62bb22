#!/usr/bin/env python3
"""Stand-in for the program's update and bug-report host, on loopback.

The program reaches it as an HTTP proxy: start the program with http_proxy=http://127.0.0.1:PORT/.
GET of the update file answers with the contents of UPDATE_FILE (404 when it is missing, so an
unreachable update can be shown too); each POSTed bug report is appended to REPORTS_FILE.

    python3 stubs/server.py PORT UPDATE_FILE REPORTS_FILE
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

PORT, UPDATE_FILE, REPORTS_FILE = int(sys.argv[1]), sys.argv[2], sys.argv[3]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        try:
            with open(UPDATE_FILE, "rb") as f:
                body = f.read()
        except OSError:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        with open(REPORTS_FILE, "a") as f:
            f.write("%s\n" % self.path)
            for key, values in form.items():
                f.write("  %s: %s\n" % (key, values[0]))
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")


HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
