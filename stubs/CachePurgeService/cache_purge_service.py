#!/usr/bin/env python3
"""Stand-in for the web player's two cache endpoints, for trying the cache invalidation on a
machine without them: POST .../purge (the CDN purge) answers 202 Accepted, GET .../cache (the
API's cache) answers 200 OK. With --refuse-cdn the purge answers 403 Forbidden. Start it with
`python3 cache_purge_service.py [port] [--refuse-cdn]` (default 8766, bound to 127.0.0.1) and set
CdnPurgeAddress to http://127.0.0.1:8766/purge and ApiCacheAddress to
http://127.0.0.1:8766/cache."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse

REFUSE_CDN = "--refuse-cdn" in sys.argv


class CacheHandler(BaseHTTPRequestHandler):
    def answer(self, status, text):
        body = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if urlparse(self.path).path.endswith("/purge"):
            self.answer(403, "purge refused") if REFUSE_CDN else self.answer(202, "purge accepted")
        else:
            self.answer(404, "not found")

    def do_GET(self):
        if urlparse(self.path).path.endswith("/cache"):
            self.answer(200, "cache cleared")
        else:
            self.answer(404, "not found")


if __name__ == "__main__":
    args = [a for a in sys.argv[1:] if not a.startswith("--")]
    port = int(args[0]) if args else 8766
    HTTPServer(("127.0.0.1", port), CacheHandler).serve_forever()
