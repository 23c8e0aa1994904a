#!/usr/bin/env python3
# Stand-in for the download manager's update server (lanlevex/BO/AutoUpdateChecker.cs, setting UpdateServer):
# answers the version query GET <path>?version=<app id>&build=<assembly version> with the newest stable and the
# newest beta release listed in a JSON data file (see data.json), read again on every query.
# Usage: python3 update_server.py --port 0 --data data.json   (prints "port N" once listening on 127.0.0.1)
import argparse, json, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

DATA_FILE = None


def latest(releases, channel):
    """Newest release of the channel (by release time), or an empty one."""
    found = [r for r in releases if r.get("channel") == channel]
    return max(found, key=lambda r: r.get("released", 0)) if found else {"version": 0, "url": "", "released": 0}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        query = parse_qs(urlsplit(self.path).query)
        if "version" not in query or "build" not in query:
            return self.answer(400, {"error": "version and build are required"})
        with open(DATA_FILE, encoding="utf-8") as f:
            releases = json.load(f).get("releases", [])
        stable, beta = latest(releases, "stable"), latest(releases, "beta")
        self.answer(200, {"stableVersion": stable["version"], "stableUrl": stable["url"], "stableRelease": stable["released"],
                          "betaVersion": beta["version"], "betaUrl": beta["url"], "betaRelease": beta["released"]})

    def answer(self, code, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--data", required=True)
    args = parser.parse_args()
    DATA_FILE = args.data
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("port %d" % server.server_address[1], flush=True)
    server.serve_forever()
