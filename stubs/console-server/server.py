#!/usr/bin/env python3
# Stand-in for the remote console web service ("DownServer" console) that the game downloader asks for an
# account's settings and download links (DownInt) and for one link's download data (GetDownLoadData), and
# for the file host that serves the game archive and the background music (GET/HEAD /files/<name> with
# HTTP Range). Accounts, links and files come from a JSON data file (see data.json).
# Usage: python3 server.py --port 8765 --data data.json
import argparse, io, json, os, random, re, threading, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, quote, unquote

DATA = {}
CACHE = {}
LOCK = threading.Lock()


def make_file(name):
    """Bytes of a file the data file describes: {"size": N} gives N deterministic bytes,
    {"zip": {entry: text or size, ...}} a zip archive (entries ending in .sh/.exe are executable)."""
    spec = DATA.get("files", {}).get(name)
    if spec is None:
        return None
    with LOCK:
        if name not in CACHE:
            if "zip" in spec:
                buf = io.BytesIO()
                with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as z:
                    for entry, body in spec["zip"].items():
                        info = zipfile.ZipInfo(entry, (2020, 1, 1, 0, 0, 0))
                        info.compress_type = zipfile.ZIP_DEFLATED
                        info.external_attr = (0o755 if entry.endswith((".sh", ".exe")) else 0o644) << 16
                        z.writestr(info, body.encode("utf-8") if isinstance(body, str) else random.Random(entry).randbytes(body))
                CACHE[name] = buf.getvalue()
            else:
                CACHE[name] = random.Random(name).randbytes(int(spec["size"]))
        return CACHE[name]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, fmt, *args):
        pass  # requests are not logged

    def send_json(self, obj):
        body = json.dumps(obj, ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def do_HEAD(self):
        self.do_GET(head=True)

    def do_GET(self, head=False):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        account = DATA.get("accounts", {}).get(q.get("account", ""))
        server = "http://" + (self.headers.get("Host") or "127.0.0.1:%d" % self.server.server_address[1])
        fill = lambda d: {k: v.replace("{server}", server) if isinstance(v, str) else v for k, v in d.items()}
        if url.path == "/DownInt":
            if account is None:
                return self.send_json({"IntState": DATA["texts"]["noAccount"]})
            return self.send_json({"IntState": "ok", "DownSets": fill(account.get("DownSets", {})),
                                   "DownInfoList": [{k: v for k, v in l.items() if k[0].isupper()} for l in account.get("links", [])]})
        if url.path == "/GetDownLoadData":
            if account is None:
                return self.send_json({"State": DATA["texts"]["noAccount"]})
            if account.get("expired"):
                return self.send_json(fill({"State": DATA["texts"]["expired"], "ShopUrl": account.get("ShopUrl", "")}))
            link = next((l for l in account.get("links", []) if str(l.get("ID")) == q.get("id")), None)
            if link is None:
                return self.send_json({"State": DATA["texts"]["noLink"]})
            data = {"State": "ok", "DownLoadUrl": "%s/files/%s" % (server, quote(link["file"])),
                    "FileName": link["file"], "ShopUrl": account.get("ShopUrl", "")}
            data.update(link.get("data", {}))
            return self.send_json(fill(data))
        if url.path.startswith("/files/"):
            return self.send_file(unquote(url.path[7:]), head)
        self.send_error(404)

    def send_file(self, name, head):
        body = make_file(name)
        if body is None:
            return self.send_error(404)
        total, start, end = len(body), 0, len(body) - 1
        m = re.match(r"bytes=(\d*)-(\d*)$", self.headers.get("Range", ""))
        if m and (m.group(1) or m.group(2)):
            if m.group(1):
                start = int(m.group(1))
                if m.group(2):
                    end = min(int(m.group(2)), total - 1)
            else:
                start = max(0, total - int(m.group(2)))
            if start >= total or start > end:
                self.send_response(416)
                self.send_header("Content-Range", "bytes */%d" % total)
                self.send_header("Content-Length", "0")
                self.end_headers()
                return
            self.send_response(206)
            self.send_header("Content-Range", "bytes %d-%d/%d" % (start, end, total))
        else:
            self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Accept-Ranges", "bytes")
        self.send_header("Content-Length", str(end - start + 1))
        self.end_headers()
        if head:
            return
        rate = DATA.get("rate", 0)  # bytes per second per connection, 0 = no limit
        step = 65536 if not rate else max(1024, rate // 10)
        try:
            for pos in range(start, end + 1, step):
                self.wfile.write(body[pos:min(pos + step, end + 1)])
                if rate:
                    threading.Event().wait(step / rate)
        except OSError:  # the client stopped (pause)
            pass


def main():
    global DATA
    ap = argparse.ArgumentParser(description=__doc__)
    ap.add_argument("--port", type=int, default=8765)
    ap.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"))
    ap.add_argument("--rate", type=int, default=None, help="limit of bytes per second per download")
    a = ap.parse_args()
    with open(a.data, encoding="utf-8") as f:
        DATA = json.load(f)
    if a.rate is not None:
        DATA["rate"] = a.rate
    srv = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    srv.daemon_threads = True
    print("console server on http://127.0.0.1:%d" % srv.server_address[1], flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
