# Stand-in for the Steam Web API: answers the one call the program makes,
# IPlayerService/GetOwnedGames, from the keys and accounts in owned_games.json.
import json, os, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "owned_games.json")) as f:
    DATA = json.load(f)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        games = DATA["accounts"].get(query.get("steamid", [""])[0])
        if url.path.rstrip("/") != "/IPlayerService/GetOwnedGames/v1":
            return self.send_error(404)
        if query.get("key", [""])[0] not in DATA["keys"]:
            return self.send_error(403)
        if games is None:
            return self.send_error(400)
        body = json.dumps({"response": {"game_count": len(games), "games": games} if games else {}}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
server = HTTPServer(("127.0.0.1", port), Handler)
print(f"Listening on http://127.0.0.1:{port}", flush=True)
server.serve_forever()
