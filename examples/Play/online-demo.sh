#!/usr/bin/env bash
# Online play between two instances of the start program on this machine (A hosts, B joins), driven through their standard
# input: A creates a room, B sees it and joins, B picks its car and gets ready, A starts; in the match A drives into B's car
# and pushes it off the map; after the 3 minutes both see the results and are back in the room. Takes about 4 minutes.
# Logs: $OUT/a.log and $OUT/b.log (default /tmp/online-demo).
set -u
cd "$(dirname "$0")/../.."
OUT=${OUT:-/tmp/online-demo}
rm -rf "$OUT" && mkdir -p "$OUT/a" "$OUT/b"
dotnet build examples/Play -v q -nologo > "$OUT/build.log" || { cat "$OUT/build.log"; exit 1; }
PLAY=examples/Play/bin/Debug/net10.0/Play
export PLAY_REALTIME=1 TNET_LOBBY_PORT=${TNET_LOBBY_PORT:-5129}
mkfifo "$OUT/a.in" "$OUT/b.in"
GAME_DATA_DIR="$OUT/a" $PLAY tnet-lobby < "$OUT/a.in" > "$OUT/a.log" 2>&1 &
PA=$!
GAME_DATA_DIR="$OUT/b" $PLAY tnet-lobby < "$OUT/b.in" > "$OUT/b.log" 2>&1 &
PB=$!
exec 3> "$OUT/a.in" 4> "$OUT/b.in"
a() { echo "$*" >&3; }
b() { echo "$*" >&4; }
# both: runs both instances for that many seconds (they run side by side, in real time)
both() { a wait "$1"; b wait "$1"; sleep "$1"; sleep 0.5; }
# until X PATTERN: runs both half a second at a time until X's screen shows PATTERN
until_screen() {
  for ((i = 0; i < 60; i++)); do
    both 0.5; $1 screen; sleep 0.3
    if tail -n 200 "$OUT/$1.log" | grep -q -- "$2"; then return 0; fi
  done
  echo "timed out waiting for '$2' on $1" >&2; a quit; b quit; exit 1
}
both 1
a press but_CreateRoom;           until_screen a "scene tnet-room"
                                  until_screen b "S ROOM(1/4)"
b press "but_JoinRoom(Clone)";    until_screen a "lab_Tips: (...)"
b press but_SelectCar; b press but_Select; b press but_ReadyToStart
                                  until_screen a "lab_Tips: (READY)"
a press but_StartGame;            until_screen b "UITNetGame"
both 2
a press but_JoystickUp down;     until_screen a "lab_Scores_0: 1"
a press but_JoystickUp up; both 3
a screen; b screen; both 165
until_screen a "TIME OVER"
until_screen b "UITNetResult"
both 1
a screen; b screen; a quit; b quit
exec 3>&- 4>&-
wait $PA $PB
for x in a b; do echo "== $x"; awk '/^--- screen/{s=""} {s=s $0 "\n"} END{printf "%s", s}' "$OUT/$x.log"; done
