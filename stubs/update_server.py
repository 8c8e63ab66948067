#!/usr/bin/env python3
"""Stand-in for the launcher's update server (a game's server, not rebuilt here).

    python3 stubs/update_server.py PORT FOLDER

Python 3 standard library only, bound to 127.0.0.1. Every answer is computed from what is in FOLDER
when it is asked:
  index.php?read=initialOptions  site{=}forum{=}folder{=}version (version: newest write time, Unix s)
  index.php?read=fastupdate      the files under system/, path{=}size{=}writeTimeUnix joined by {==}
  index.php?read=fullcheck       every file, the same way
  /files/<path>                  the file's bytes
Any other address answers the news page, news.html beside this file.
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

FOLDER_DOWNLOAD = "files"
NEWS = os.path.join(os.path.dirname(os.path.abspath(__file__)), "news.html")


def served_files(root):
    for base, _, names in os.walk(root):
        for name in names:
            full = os.path.join(base, name)
            yield os.path.relpath(full, root).replace(os.sep, "/"), os.stat(full)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        root = self.server.root
        url = urlsplit(self.path)
        path = unquote(url.path)
        if path.endswith("index.php"):
            read = parse_qs(url.query).get("read", [""])[0]
            files = sorted(served_files(root))
            if read == "initialOptions":
                version = max((int(st.st_mtime) for _, st in files), default=0)
                base = "http://%s/" % self.headers["Host"]
                body = "{=}".join([base + "site", base + "forum", FOLDER_DOWNLOAD, str(version)])
            elif read in ("fastupdate", "fullcheck"):
                body = "{==}".join("%s{=}%d{=}%d" % (name, st.st_size, int(st.st_mtime)) for name, st in files
                                   if read == "fullcheck" or name.startswith("system/"))
            else:
                return self.send_error(404)
            return self.answer(body.encode("utf-8"), "text/plain")
        prefix = "/" + FOLDER_DOWNLOAD + "/"
        if path.startswith(prefix):
            full = os.path.realpath(os.path.join(root, path[len(prefix):]))
            if not full.startswith(root + os.sep) or not os.path.isfile(full):
                return self.send_error(404)
            with open(full, "rb") as f:
                return self.answer(f.read(), "application/octet-stream")
        with open(NEWS, "rb") as f:
            self.answer(f.read(), "text/html; charset=utf-8")

    def answer(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.root = os.path.realpath(sys.argv[2])
    print("update server on 127.0.0.1:%d serving %s" % (server.server_port, server.root), flush=True)
    server.serve_forever()
