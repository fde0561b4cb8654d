#!/usr/bin/env bash
# Start command: builds, puts a config.json whose "server" points at the Minedex stand-in beside
# the add-in, starts the Minedex stand-in (API and app router), then the PowerPoint stand-in with
# the add-in. Type "login <userId>" or "logout" at the prompt as the material client program would.
# Usage: stubs/run.sh [presentation]
set -e
cd "$(dirname "$0")/.."
port=${MINEDEX_PORT:-8088}
dotnet build Quasaren.Minedex.PPT.sln -nologo -v q
out=stubs/PowerPoint/bin/Debug/net48
echo "{ \"environment\": \"prod\", \"server\": \"http://127.0.0.1:$port/\" }" > "$out/config.json"
host="mono"
[ -n "$DISPLAY" ] || host="xvfb-run -a mono"
# The PowerPoint stand-in starts once the Minedex stand-in listens, and stops it when it closes.
( sleep 3; $host "$out/PowerPoint.exe" "${1:-演示文稿1.pptx}"; kill $$ 2>/dev/null ) &
exec mono stubs/Minedex/bin/Debug/net48/Minedex.exe "$port"
