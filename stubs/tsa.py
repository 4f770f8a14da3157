#!/usr/bin/env python3
# Stand-in for an RFC 3161 time-stamping authority reached over HTTP: answers each POSTed
# TimeStampReq (application/timestamp-query) with `openssl ts -reply` under the test TSA
# certificate stubs/data/tsa.crt (config stubs/tsa.cnf). A request signed as CMS SignedData (a TSA
# that demands authorization) is answered when its signature checks, otherwise rejected.
# Usage: tsa.py [port] (127.0.0.1:8318)
import http.server, os, subprocess, sys, tempfile, threading

here = os.path.dirname(os.path.abspath(__file__))
work = tempfile.mkdtemp(prefix="tsa-")
env = dict(os.environ, TSA_DATA=os.path.join(here, "data"), TSA_SERIAL=os.path.join(work, "serial"))
with open(env["TSA_SERIAL"], "w") as f:
    f.write("01\n")
lock = threading.Lock()
SIGNED_DATA = bytes.fromhex("06092a864886f70d010702")
REJECTION = bytes.fromhex("30053003020102")  # TimeStampResp { PKIStatusInfo { rejection } }


def openssl(*args):
    return subprocess.run(["openssl", *args], env=env, capture_output=True).returncode == 0


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        with lock:
            query, reply = os.path.join(work, "query"), os.path.join(work, "reply")
            with open(query, "wb") as f:
                f.write(body)
            accepted = True
            if SIGNED_DATA in body[:16]:  # the request is the content of a CMS SignedData
                accepted = openssl("cms", "-verify", "-noverify", "-binary", "-inform", "DER", "-in", query, "-out", query + ".tsq")
                query += ".tsq"
            if not accepted:
                answer = REJECTION
            elif openssl("ts", "-reply", "-config", os.path.join(here, "tsa.cnf"), "-queryfile", query, "-out", reply):
                with open(reply, "rb") as f:
                    answer = f.read()
            else:
                self.send_error(400)
                return
        self.send_response(200)
        self.send_header("Content-Type", "application/timestamp-reply")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, *args):
        pass


http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8318), Handler).serve_forever()
