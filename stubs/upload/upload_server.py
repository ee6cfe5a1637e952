#!/usr/bin/env python3
"""Stand-in for the upload server's getFolder service (the one frmDalvoTroUploadConfig asks).

POST /service/dalvotro/getFolder with the form fields account and password answers
{"ret":true,"folders":{"<id>":"<name>",...}} with the account's folders from accounts.json
beside this file, or {"ret":false,"errInfo":"..."} when the account or password is wrong;
any other path is 404. It serves HTTPS on 127.0.0.1 with cert/server.crt and cert/server.key,
which make_cert.sh makes (and makes trusted) beforehand.
Run: python3 upload_server.py <port>      (the dialog's address is then localhost:<port>)
"""
import json
import os
import ssl
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path != "/service/dalvotro/getFolder":
            self.send_error(404)
            return
        length = int(self.headers.get("Content-Length") or 0)
        form = parse_qs(self.rfile.read(length).decode("utf-8"))
        account = form.get("account", [""])[0]
        password = form.get("password", [""])[0]
        with open(os.path.join(HERE, "accounts.json"), encoding="utf-8") as f:
            user = json.load(f).get(account)
        if user is None or user["password"] != password:
            reply = {"ret": False, "errInfo": "Wrong account or password."}
        else:
            reply = {"ret": True, "folders": user["folders"]}
        body = json.dumps(reply, ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(os.path.join(HERE, "cert", "server.crt"), os.path.join(HERE, "cert", "server.key"))
    server.socket = ctx.wrap_socket(server.socket, server_side=True)
    print("getFolder stand-in on https://127.0.0.1:%s" % sys.argv[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
