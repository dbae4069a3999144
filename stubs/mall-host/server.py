#!/usr/bin/env python3
"""Stand-in for the malls' servers and the maker's web services (a host that can't be had here).

One plain HTTP server on 127.0.0.1 that knows no mall: it serves the answers a run gives it and
writes down every request it receives. It is the program's HTTP proxy (app.config
<system.net><defaultProxy>), so the URLs written in the code stay as they are:
- a plain-http request arrives with its full URL (http://host/path?query);
- an https one arrives as CONNECT host:443; the server answers it with TLS under a certificate for
  that host, signed by its own CA (made once by `start` and added to this machine's trust store);
- a request sent straight to it (the service-reference URLs of app.config) is taken for the host
  that its Host header names.

Layout of its folder (STATE, /var/lib/mall-host unless MALL_HOST_DIR says otherwise):
  calls.log                 one JSON line a request received: host, path, query, method (the API
                            method name), soapaction, verb, contenttype, body
  answers/<host><path>/<method>      the answer to host + path + API method, served as it is, every time
  answers/<host><path>/<method>.<n>  several answers for one key (n = 1, 2, ...): served in turn,
                                     the last one again after that
The API method name is the request's `method` field (query, form or multipart part), else the last
part of its SOAPAction, else "_". No answer file: 404 with one line of text.
An answer file is served with status 200 as it is, unless its first line is `HTTP <status>`: then
header lines (`Name: value`) follow up to an empty line, and the rest is the body (its Content-Type
guessed as for any answer unless a header names it). A redirect, with no body:
  HTTP 302
  Location: http://mall.3g.cn/GGMallWeb/Supplier/SupplierNotice
  Set-Cookie: session=1; Path=/
The client then asks the stand-in for the Location's URL: the answer file of that host and path.
ca/, certs/: the CA and the certificates made for the hosts asked for.
"""
import glob
import json
import os
import re
import ssl
import subprocess
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit, unquote

PORT = int(os.environ.get("MALL_HOST_PORT", "18080"))
STATE = os.environ.get("MALL_HOST_DIR", "/var/lib/mall-host")
ANSWERS = os.path.join(STATE, "answers")
CALLS = os.path.join(STATE, "calls.log")
CA_DIR = os.path.join(STATE, "ca")
CERTS = os.path.join(STATE, "certs")

lock = threading.Lock()


def host_context(host):
    """A TLS server context with a certificate for host, signed by the stand-in's CA."""
    name = re.sub(r"[^A-Za-z0-9._-]", "_", host)
    crt = os.path.join(CERTS, name + ".crt")
    key = os.path.join(CA_DIR, "host.key")
    with lock:
        if not os.path.exists(crt):
            csr = crt + ".csr"
            ext = crt + ".ext"
            alt = "IP:" + host if re.fullmatch(r"[0-9.]+", host) else "DNS:" + host
            with open(ext, "w") as f:
                f.write("subjectAltName=" + alt + "\nextendedKeyUsage=serverAuth\n")
            subprocess.run(["openssl", "req", "-new", "-key", key, "-subj", "/CN=" + host, "-out", csr],
                           check=True, capture_output=True)
            subprocess.run(["openssl", "x509", "-req", "-in", csr, "-CA", os.path.join(CA_DIR, "ca.crt"),
                            "-CAkey", os.path.join(CA_DIR, "ca.key"), "-CAcreateserial", "-days", "3650",
                            "-sha256", "-extfile", ext, "-out", crt], check=True, capture_output=True)
            os.remove(csr)
            os.remove(ext)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(crt, key)
    return ctx


def api_method(query, headers, body):
    """The request's `method` field (query, form, multipart), else the last part of its SOAPAction."""
    if "method" in query:
        return query["method"][0]
    ctype = headers.get("Content-Type", "")
    text = body.decode("utf-8", "replace")
    if "application/x-www-form-urlencoded" in ctype:
        form = parse_qs(text)
        if "method" in form:
            return form["method"][0]
    if "multipart/form-data" in ctype:
        m = re.search(r'name="method"\r\n(?:[^\r\n]+\r\n)*\r\n([^\r\n]*)', text)
        if m:
            return m.group(1)
    action = headers.get("SOAPAction", "").strip('"')
    if not action:
        m = re.search(r'action="?([^";]+)', ctype)
        action = m.group(1) if m else ""
    if action:
        return re.split(r"[/#:]", action.rstrip("/"))[-1]
    return "_"


def take_answer(host, path, method):
    """The answer file's bytes for the key, or None; of numbered ones the first is used up."""
    folder = os.path.join(ANSWERS, host.lower(), *[p for p in unquote(path).split("/") if p not in ("", ".", "..")])
    single = os.path.join(folder, method)
    with lock:
        if os.path.isfile(single):
            with open(single, "rb") as f:
                return f.read()
        numbered = []
        for f in glob.glob(glob.escape(single) + ".*"):
            n = f[len(single) + 1:]
            if n.isdigit() and os.path.isfile(f):
                numbered.append((int(n), f))
        if not numbered:
            return None
        numbered.sort()
        with open(numbered[0][1], "rb") as f:
            data = f.read()
        if len(numbered) > 1:
            os.remove(numbered[0][1])
        return data


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tunnel_host = None

    def log_message(self, fmt, *args):
        pass

    def do_CONNECT(self):
        host = self.path.rsplit(":", 1)[0]
        self.send_response(200, "Connection established")
        self.end_headers()
        tls = host_context(host).wrap_socket(self.connection, server_side=True)
        self.connection = tls
        self.rfile = tls.makefile("rb")
        self.wfile = tls.makefile("wb", buffering=0)
        self.tunnel_host = host
        self.close_connection = False

    def read_body(self):
        if self.headers.get("Transfer-Encoding", "").lower() == "chunked":
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    while self.rfile.readline().strip():
                        pass
                    return data
                data += self.rfile.read(size)
                self.rfile.readline()
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def handle_any(self):
        body = self.read_body()
        if self.path.startswith("http://") or self.path.startswith("https://"):
            url = urlsplit(self.path)
            host = url.hostname
        else:
            url = urlsplit(self.path)
            host = self.tunnel_host or (self.headers.get("Host") or "").rsplit(":", 1)[0]
        query = parse_qs(url.query, keep_blank_values=True)
        method = api_method(query, self.headers, body)
        call = {"time": time.strftime("%Y-%m-%dT%H:%M:%S"), "host": host, "path": url.path, "query": url.query,
                "method": method, "soapaction": self.headers.get("SOAPAction", "").strip('"'),
                "verb": self.command, "contenttype": self.headers.get("Content-Type", ""),
                "body": body.decode("utf-8", "replace")}
        with lock:
            with open(CALLS, "a", encoding="utf-8") as f:
                f.write(json.dumps(call, ensure_ascii=False) + "\n")
        answer = take_answer(host, url.path, method)
        if answer is None:
            self.reply(404, "text/plain; charset=utf-8",
                       ("no answer for %s %s %s\n" % (host, url.path, method)).encode("utf-8"))
            return
        status, headers = 200, []
        m = re.match(rb"HTTP (\d{3})[ \t]*\r?\n((?:[^\r\n]+(?:\r?\n|\Z))*)(?:\r?\n|\Z)", answer)
        if m:
            status, answer = int(m.group(1)), answer[m.end():]
            headers = [(k.strip(), v.strip()) for k, _, v in (h.decode("utf-8").partition(":") for h in m.group(2).splitlines())]
        head = answer.lstrip()[:1]
        ctype = "text/xml; charset=utf-8" if head == b"<" else \
            "application/json; charset=utf-8" if head in (b"{", b"[") else "text/plain; charset=utf-8"
        self.reply(status, ctype, answer, headers)

    def reply(self, status, ctype, data, headers=()):
        self.send_response(status)
        for k, v in headers:
            self.send_header(k, v)
        if not any(k.lower() == "content-type" for k, v in headers):
            self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Connection", "close")
        # Mono reads a proxy's answer for Proxy-Connection, not Connection: without it, it sends the next
        # request on this socket after the server closed it.
        self.send_header("Proxy-Connection", "close")
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)
        self.close_connection = True

    do_GET = do_POST = do_PUT = do_DELETE = do_HEAD = do_PATCH = handle_any


def main():
    os.makedirs(ANSWERS, exist_ok=True)
    os.makedirs(CERTS, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    server.daemon_threads = True
    print("mall-host listening on 127.0.0.1:%d, folder %s" % (PORT, STATE), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
