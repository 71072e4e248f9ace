#!/usr/bin/env python3
"""Stand-in for the Bing Maps elevation service (REST, Elevation/List, XML output), for trying
the route export on a machine without access to it. It knows no terrain: every point it is
asked for lies at 0 m. Start it with `python3 elevation_service.py [port]` (default 8765, bound to
127.0.0.1) and set the program's ElevationServiceAddress to
http://127.0.0.1:8765/REST/v1/Elevation/List."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse


class ElevationHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if not url.path.endswith("/Elevation/List"):
            self.send_error(404)
            return
        values = parse_qs(url.query).get("points", [""])[0].split(",")
        # The points come as lat,lon pairs; one elevation answers each pair, in order.
        count = len(values) // 2
        elevations = "".join("<int>0</int>" for _ in range(count))
        body = ('<?xml version="1.0" encoding="utf-8"?>'
                '<Response xmlns="http://schemas.microsoft.com/search/local/ws/rest/v1">'
                '<StatusCode>200</StatusCode><ResourceSets><ResourceSet><Resources>'
                '<ElevationData><Elevations>' + elevations + '</Elevations></ElevationData>'
                '</Resources></ResourceSet></ResourceSets></Response>').encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    HTTPServer(("127.0.0.1", port), ElevationHandler).serve_forever()
