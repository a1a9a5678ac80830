#!/usr/bin/env python3
"""Stand-in for the PIN service that selreBex calls; not the real service.
Start: python3 stubs/pin_service.py PORT ACCOUNTS_FILE (PORT 0 takes a free port; the first line printed names it).
ACCOUNTS_FILE has one account a line: cust_id cust_pass state, where state is paid, unpaid or expired."""
import random
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

accounts = {}
pins = []  # (cust_id, time, size, computer_name, pin) of each PIN handed out


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = {key: values[0] for key, values in parse_qs(url.query).items()}
        if url.path not in ("/index.php", "/soldout.php"):
            return self.send_error(404)
        cust_id, time = query.get("cust_id"), query.get("time", "")
        if cust_id not in accounts or accounts[cust_id][0] != query.get("cust_pass"):
            return self.send_error(403)
        state = accounts[cust_id][1]
        if state == "unpaid":
            body = -193
        elif state == "expired":
            body = -194
        elif url.path == "/index.php":
            body = random.randint(100000, 999999)
            while any(p[4] == body for p in pins):
                body = random.randint(100000, 999999)
            pins.append((cust_id, time, query.get("size"), query.get("computer_name"), body))
        else:
            body = sum(1 for p in pins if p[0] == cust_id and p[1][:10] == time[:10] and p[1] <= time)
        data = str(body).encode()
        self.send_response(200)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    with open(sys.argv[2]) as accounts_file:
        for line in accounts_file:
            if line.split():
                cust_id, cust_pass, state = line.split()
                accounts[cust_id] = (cust_pass, state)
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("serving on 127.0.0.1:%d" % server.server_port, flush=True)
    server.serve_forever()
