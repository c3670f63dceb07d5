#!/usr/bin/env python3
"""Stand-in for SQL Server holding the SCOM OperationsManager database.

Speaks just enough TDS 7.4 for System.Data.SqlClient: answers PRELOGIN, accepts
LOGIN7 without checking its SSPI token, runs each SQL batch and sp_executesql
call on SQLite (loaded at start from OperationsManager.sql beside this file) and
answers rows of strings and integers, counts, and errors as TDS error tokens.
Listens on 127.0.0.1:$TDS_PORT (default 1433)."""
import os, re, socket, sqlite3, struct, threading

HERE = os.path.dirname(os.path.abspath(__file__))
LOCK = threading.Lock()
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(status=0x10, count=0):
    return struct.pack("<BHHQ", 0xFD, status, 0, count)


def error(message):
    body = (struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) +
            b_varchar("stubs") + b_varchar("") + struct.pack("<i", 1))
    return bytes([0xAA]) + struct.pack("<H", len(body)) + body + done(0x02)


def prelogin_reply():
    options = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"),
               (3, b"\x00\x00\x00\x00"), (4, b"\x00")]
    offset, head, data = 5 * len(options) + 1, b"", b""
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return head + b"\xff" + data


def login_reply():
    env = bytes([7, 5]) + COLLATION + b"\x00"
    ack = bytes([1]) + bytes([0x74, 0, 0, 4]) + b_varchar("tds_server") + bytes([1, 0, 0, 0])
    return (bytes([0xE3]) + struct.pack("<H", len(env)) + env +
            bytes([0xAD]) + struct.pack("<H", len(ack)) + ack + done(0))


def rows_reply(cursor):
    if cursor.description is None:
        return done(0x10, max(cursor.rowcount, 0))
    rows = cursor.fetchall()
    names = [d[0] for d in cursor.description]
    ints = [all(isinstance(r[i], int) for r in rows if r[i] is not None) and
            any(r[i] is not None for r in rows) for i in range(len(names))]
    out = bytes([0x81]) + struct.pack("<H", len(names))
    for name, is_int in zip(names, ints):
        out += struct.pack("<IH", 0, 0x09)
        out += bytes([0x26, 4]) if is_int else bytes([0xE7]) + struct.pack("<H", 8000) + COLLATION
        out += b_varchar(name)
    for row in rows:
        out += b"\xd1"
        for value, is_int in zip(row, ints):
            if is_int:
                out += b"\x00" if value is None else b"\x04" + struct.pack("<i", value)
            elif value is None:
                out += b"\xff\xff"
            else:
                text = str(value).encode("utf-16-le")
                out += struct.pack("<H", len(text)) + text
    return out + done(0x10, len(rows))


def read_rpc(data):
    """Statement and named values of an sp_executesql call."""
    pos = struct.unpack_from("<I", data)[0] + 6  # ALL_HEADERS, then 0xFFFF, proc id, flags
    values = []
    while pos < len(data):
        length = data[pos]
        name = data[pos + 1:pos + 1 + 2 * length].decode("utf-16-le")
        pos += 1 + 2 * length + 1
        kind = data[pos]
        if kind in (0xE7, 0xEF):
            size = struct.unpack_from("<H", data, pos + 1)[0]
            pos += 8
            if size == 0xFFFF:  # PLP: total length, then chunks ended by a zero chunk
                total = struct.unpack_from("<Q", data, pos)[0]
                pos += 8
                raw = b""
                while total != 0xFFFFFFFFFFFFFFFF:
                    chunk = struct.unpack_from("<I", data, pos)[0]
                    raw, pos = raw + data[pos + 4:pos + 4 + chunk], pos + 4 + chunk
                    if chunk == 0:
                        break
                value = None if total == 0xFFFFFFFFFFFFFFFF else raw.decode("utf-16-le")
            else:
                size = struct.unpack_from("<H", data, pos)[0]
                value = None if size == 0xFFFF else data[pos + 2:pos + 2 + size].decode("utf-16-le")
                pos += 2 + (0 if size == 0xFFFF else size)
        elif kind == 0x63:  # NTEXT: 4-byte size, collation, 4-byte length
            pos += 10
            size = struct.unpack_from("<i", data, pos)[0]
            value = None if size < 0 else data[pos + 4:pos + 4 + size].decode("utf-16-le")
            pos += 4 + max(size, 0)
        elif kind == 0x26:
            size = data[pos + 2]
            value = struct.unpack_from("<q", data[pos + 3:pos + 3 + size].ljust(8, b"\0"))[0] if size else None
            pos += 3 + size
        else:
            raise ValueError("parameter type 0x%02x is not handled" % kind)
        values.append((name, value))
    statement = values[0][1]
    return statement, {name.lstrip("@"): value for name, value in values[2:]}


def translate(sql):
    sql = re.sub(r"WITH\s*\(\s*NOLOCK\s*\)", "", sql, flags=re.I)
    return re.sub(r"\[?dbo\]?\.", "", sql, flags=re.I)


def execute(db, sql, params):
    with LOCK:
        try:
            return rows_reply(db.execute(translate(sql), params))
        except (sqlite3.Error, ValueError) as e:
            return error(str(e))


def send(conn, kind, payload, size=4096):
    chunks = [payload[i:i + size - 8] for i in range(0, len(payload), size - 8)] or [b""]
    for n, chunk in enumerate(chunks):
        last = n == len(chunks) - 1
        conn.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, n + 1, 0) + chunk)


def receive(conn):
    kind, payload = None, b""
    while True:
        head = b""
        while len(head) < 8:
            part = conn.recv(8 - len(head))
            if not part:
                return None, None
            head += part
        kind, status, length = struct.unpack(">BBH", head[:4])
        need = length - 8
        while need:
            part = conn.recv(need)
            if not part:
                return None, None
            payload, need = payload + part, need - len(part)
        if status & 1:
            return kind, payload


def serve(conn, db):
    with conn:
        while True:
            kind, payload = receive(conn)
            if kind is None:
                return
            if kind == 0x12:
                send(conn, 4, prelogin_reply())
            elif kind == 0x10:
                send(conn, 4, login_reply())
            elif kind == 0x01:
                skip = struct.unpack_from("<I", payload)[0]
                send(conn, 4, execute(db, payload[skip:].decode("utf-16-le"), {}))
            elif kind == 0x03:
                try:
                    sql, params = read_rpc(payload)
                except (ValueError, struct.error, IndexError) as e:
                    send(conn, 4, error(str(e)))
                    continue
                send(conn, 4, execute(db, sql, params))
            elif kind == 0x06:
                send(conn, 4, done(0x20))


def main():
    db = sqlite3.connect(":memory:", check_same_thread=False)
    with open(os.path.join(HERE, "OperationsManager.sql")) as f:
        db.executescript(f.read())
    server = socket.socket()
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", int(os.environ.get("TDS_PORT", "1433"))))
    server.listen()
    while True:
        conn, _ = server.accept()
        threading.Thread(target=serve, args=(conn, db), daemon=True).start()


if __name__ == "__main__":
    main()
