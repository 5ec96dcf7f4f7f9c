#!/usr/bin/python3
"""Stand-in for a knitting machine on knitLAN (the device SendToMachineApp sends to).

Written from the protocol as the telegram classes and KnitLan.cs in
047_PhxComponents/src/Business/KnitLan define it:
- a telegram travels as a block: a 4-byte little-endian length counting itself, then UTF-16LE
  text "NAME;Key=Value;...;LastKey=Value" ending in a NUL character;
- on accepting a client the machine sends OPENOK;OnlineID=<its id>;Id=<protocol version>, or
  OPENFAILED;ConnectedTo=<partner> while another client is connected; the client checks both
  values, closes on a wrong one, and confirms a good one with OPEN;
- REQUEST;Type=9;Param=<command> (a direct command) is answered with a TRANSFERFILE of type 9;
- TRANSFERFILE with type 2 (Sintral) or 3 (Jacquard) carries the file's text, and
  TRANSFERBINARY;Operation=2;FileName=<name> announces a zip put on the machine's FTP server
  beforehand; the machine loads what it got and answers READY;Type=<file type>;Error=<code>;
- a telegram it does not know is answered with UNKNOWNREPLYTELEGRAM;Name=<its name>.

The machine checks what it loads: a zip must open as a zip, a .sin or .jac must not be empty.
What it loaded is stored under --store by the name it was sent with. The FTP server is Debian's
python3-pyftpdlib, serving --ftp-root to the configured user on port 21 of the same address.

    /usr/bin/python3 stubs/KnitLanMachine/knitlan_machine.py --address 127.0.0.1 --port 4711 \
        --online-id 1 --ftp-root /tmp/machine/ftp --store /tmp/machine/store
"""

import argparse
import logging
import os
import shutil
import socket
import struct
import sys
import threading
import zipfile

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

KNITTP_VERSION = "{2AFDDA43-ED1F-0001-0000-47CB80B741B5}"

# FileType / RequestType codes and OnlineError codes (Interfaces.cs)
TYPE_PAT, TYPE_SIN, TYPE_JAC, TYPE_CMD = 1, 2, 3, 9
UPLOAD_PATTERN = 2
ERR_NONE, ERR_PAT_NOT_LOADED, ERR_SIN_NOT_LOADED, ERR_JAC_NOT_LOADED = 0, 5, 6, 7
ERR_NOT_SUPPORTED, ERR_FTP_UPLOAD_FAILED = 20, 28


def encode(text):
    """The block for a telegram text: length prefix and UTF-16LE text with its final NUL."""
    data = (text + "\0").encode("utf-16-le")
    return struct.pack("<i", 4 + len(data)) + data


# The field of each telegram that runs to the end of the text, so it may hold ';'.
LAST_FIELD = {"REQUEST": "Param", "TRANSFERFILE": "Content", "TRANSFERPATTERN": "Content",
              "TRANSFERBINARY": "FileName"}


def decode(block):
    """Name and fields of a received block's text (without its length prefix)."""
    text = block.decode("utf-16-le")[:-1]
    name, _, rest = text.partition(";")
    fields = {}
    while rest:
        if rest.startswith(LAST_FIELD.get(name, "\0") + "="):
            item, rest = rest, ""
        else:
            item, _, rest = rest.partition(";")
        key, _, value = item.partition("=")
        fields[key] = value
    return name, fields


def read_exact(conn, count):
    data = b""
    while len(data) < count:
        chunk = conn.recv(count - len(data))
        if not chunk:
            return None
        data += chunk
    return data


class Machine:
    def __init__(self, args):
        self.args = args
        self.lock = threading.Lock()
        self.partner = None

    def serve(self, listener):
        while True:
            conn, address = listener.accept()
            threading.Thread(target=self.handle, args=(conn, address), daemon=True).start()

    def handle(self, conn, address):
        with self.lock:
            busy = self.partner
            if busy is None:
                self.partner = "%s:%d" % address
        try:
            if busy is not None:
                logging.info("refused %s:%d, connected to %s", address[0], address[1], busy)
                conn.sendall(encode("OPENFAILED;ConnectedTo=" + busy))
                return
            conn.sendall(encode("OPENOK;OnlineID=%d;Id=%s" % (self.args.online_id, self.args.version)))
            opened = False
            while True:
                head = read_exact(conn, 4)
                if head is None:
                    break
                block = read_exact(conn, struct.unpack("<i", head)[0] - 4)
                if block is None:
                    break
                name, fields = decode(block)
                logging.info("received %s %s", name, {k: v[:40] for k, v in fields.items()})
                if name == "OPEN":
                    opened = True
                    continue
                if not opened:
                    continue
                for reply in self.answer(name, fields):
                    conn.sendall(encode(reply))
            if not opened:
                logging.info("%s:%d closed without confirming the open (wrong id or version)", *address)
        except OSError as error:
            logging.info("connection %s:%d failed: %s", address[0], address[1], error)
        finally:
            conn.close()
            if busy is None:
                with self.lock:
                    self.partner = None
            logging.info("closed %s:%d", *address)

    def answer(self, name, fields):
        if name == "REQUEST":
            request_type = int(fields.get("Type", "0"))
            if request_type == TYPE_CMD and fields.get("Param"):
                command = fields["Param"]
                self.log_command(command)
                return ["TRANSFERFILE;FileName=%s.txt;Type=%d;Error=%d;Content=%s done"
                        % (command, TYPE_CMD, ERR_NONE, command)]
            return ["TRANSFERFILE;FileName=;Type=%d;Error=%d;Content=" % (request_type, ERR_NOT_SUPPORTED)]
        if name == "TRANSFERFILE":
            file_type = int(fields.get("Type", "0"))
            content = fields.get("Content", "")
            if file_type not in (TYPE_SIN, TYPE_JAC):
                return ["READY;Type=%d;Error=%d" % (file_type, ERR_NOT_SUPPORTED)]
            if not content:
                error = ERR_SIN_NOT_LOADED if file_type == TYPE_SIN else ERR_JAC_NOT_LOADED
                return ["READY;Type=%d;Error=%d" % (file_type, error)]
            with open(self.stored(fields.get("FileName", "")), "w", encoding="utf-8") as stored:
                stored.write(content)
            return ["READY;Type=%d;Error=%d" % (file_type, ERR_NONE)]
        if name == "TRANSFERBINARY":
            if int(fields.get("Operation", "0")) != UPLOAD_PATTERN:
                return ["TRANSFERBINARYREADY;Error=%d" % ERR_NOT_SUPPORTED]
            uploaded = os.path.join(self.args.ftp_root, self.args.temp_ftp_directory.strip("/"),
                                    self.args.temp_bin_filename)
            if not os.path.isfile(uploaded):
                return ["TRANSFERBINARYREADY;Error=%d" % ERR_FTP_UPLOAD_FAILED,
                        "READY;Type=%d;Error=%d" % (TYPE_PAT, ERR_FTP_UPLOAD_FAILED)]
            if not self.opens_as_zip(uploaded):
                return ["TRANSFERBINARYREADY;Error=%d" % ERR_NONE,
                        "READY;Type=%d;Error=%d" % (TYPE_PAT, ERR_PAT_NOT_LOADED)]
            shutil.copyfile(uploaded, self.stored(fields.get("FileName", "")))
            return ["TRANSFERBINARYREADY;Error=%d" % ERR_NONE,
                    "READY;Type=%d;Error=%d" % (TYPE_PAT, ERR_NONE)]
        return ["UNKNOWNREPLYTELEGRAM;Name=" + name]

    def stored(self, file_name):
        return os.path.join(self.args.store, os.path.basename(file_name) or "unnamed")

    def log_command(self, command):
        with open(os.path.join(self.args.store, "commands.log"), "a", encoding="utf-8") as log:
            log.write(command + "\n")

    @staticmethod
    def opens_as_zip(path):
        try:
            with zipfile.ZipFile(path) as archive:
                return archive.testzip() is None
        except (zipfile.BadZipFile, OSError):
            return False


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--address", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=4711, help="knitLAN port (KnitLan.ServerPort)")
    parser.add_argument("--online-id", type=int, default=1)
    parser.add_argument("--version", default=KNITTP_VERSION, help="protocol version the machine reports")
    parser.add_argument("--ftp-root", required=True)
    parser.add_argument("--ftp-port", type=int, default=21)
    parser.add_argument("--ftp-user", default="knitlan")
    parser.add_argument("--ftp-password", default="knitlan")
    parser.add_argument("--temp-ftp-directory", default="/")
    parser.add_argument("--temp-bin-filename", default="knitlan.bin")
    parser.add_argument("--store", required=True, help="folder for what the machine loaded")
    args = parser.parse_args()
    logging.basicConfig(level=logging.INFO, format="knitlan-machine: %(message)s", stream=sys.stderr)

    os.makedirs(os.path.join(args.ftp_root, args.temp_ftp_directory.strip("/")), exist_ok=True)
    os.makedirs(args.store, exist_ok=True)
    authorizer = DummyAuthorizer()
    authorizer.add_user(args.ftp_user, args.ftp_password, args.ftp_root, perm="elradfmw")
    handler = type("Handler", (FTPHandler,), {"authorizer": authorizer})
    logging.getLogger("pyftpdlib").setLevel(logging.WARNING)
    ftp = FTPServer((args.address, args.ftp_port), handler)
    threading.Thread(target=ftp.serve_forever, daemon=True).start()

    listener = socket.socket(socket.AF_INET6 if ":" in args.address else socket.AF_INET)
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind((args.address, args.port))
    listener.listen()
    logging.info("online id %d listening on %s:%d, FTP on port %d", args.online_id, args.address,
                 args.port, args.ftp_port)
    print("ready", flush=True)
    try:
        Machine(args).serve(listener)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
