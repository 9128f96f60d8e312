# Stand-in for the game console: a TCP server that plays a session file to the connected app.
# Usage: python3 stubs/console/console.py [--port 5050] [--host 127.0.0.1] <session.jsonl>
# Session file: one JSON message per line, '#' lines are comments, 'sleep <seconds>' pauses.
# While a client is connected the last HeartBeat sent is repeated every second, its countdowns
# lowered by the whole seconds since it was sent (not below 0); after the session the connection
# stays open until the client leaves, then the next connection is awaited.
import argparse, json, socket, threading, time


def read_session(path):
    items = []
    for line in open(path, encoding='utf-8'):
        line = line.strip()
        if not line or line.startswith('#'):
            continue
        if line.startswith('sleep '):
            items.append(('sleep', float(line.split()[1])))
        else:
            items.append(('send', line))
    return items


def serve_client(conn, addr, session_path):
    stop = threading.Event()
    lock = threading.Lock()
    last_heartbeat = [None]

    def send(line):
        try:
            with lock:
                conn.sendall(line.encode('utf-8') + b'\n')
        except OSError:
            stop.set()

    def play():
        for kind, value in read_session(session_path):
            if stop.is_set():
                return
            if kind == 'sleep':
                stop.wait(value)
                continue
            send(value)
            if json.loads(value).get('messageType') == 'HeartBeat':
                last_heartbeat[0] = [value, time.monotonic(), 1]  # line, when sent, seconds of the next repeat
        print('console: session played to %s:%d' % addr, flush=True)

    def beat():
        # Repeats fall half a second off the whole seconds since their HeartBeat, so none meets the
        # session's next HeartBeat with the same countdown.
        while not stop.wait(0.05):
            hb = last_heartbeat[0]
            if hb is not None and time.monotonic() - hb[1] >= hb[2] + 0.5:
                msg = json.loads(hb[0])
                for k, v in msg.get('countdowns', {}).items():
                    msg['countdowns'][k] = str(max(min(int(v), 0), int(v) - hb[2]))
                send(json.dumps(msg, separators=(',', ':')))
                hb[2] += 1

    threads = [threading.Thread(target=play, daemon=True), threading.Thread(target=beat, daemon=True)]
    for t in threads:
        t.start()
    try:
        while conn.recv(4096):
            pass
    except OSError:
        pass
    stop.set()
    for t in threads:
        t.join()
    conn.close()
    print('console: %s:%d left' % addr, flush=True)


def main():
    parser = argparse.ArgumentParser(description='Game console stand-in')
    parser.add_argument('--port', type=int, default=5050)
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('session')
    args = parser.parse_args()
    read_session(args.session)
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind((args.host, args.port))
    server.listen(1)
    print('console: listening on %s:%d, session %s' % (args.host, args.port, args.session), flush=True)
    try:
        while True:
            conn, addr = server.accept()
            print('console: %s:%d connected' % addr, flush=True)
            serve_client(conn, addr, args.session)
    except KeyboardInterrupt:
        pass
    finally:
        server.close()


if __name__ == '__main__':
    main()
