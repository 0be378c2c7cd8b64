#!/usr/bin/env bash
# Builds TorreNo and the stand-ins in stubs/, starts the stub server on 127.0.0.1, points
# TorreNo's settings at it (src/bin/Debug/net48/TorreNo.local.config) and runs TorreNo on the
# current DISPLAY, or under xvfb-run when there is none. The stub server logs to stub-server.log.
set -e
cd "$(dirname "$0")"
PORT="${TORRENO_STUB_PORT:-5080}"
URL="http://127.0.0.1:$PORT"
OUT=src/bin/Debug/net48

for project in src/TorreNo.csproj stubs/UpdateServer/UpdateServer.csproj stubs/Installer/Installer.csproj; do
    dotnet build -nologo -v q "$project"
done

cat > "$OUT/TorreNo.local.config" <<CONFIG
<appSettings>
  <add key="UpdateServerUrl" value="$URL/" />
  <add key="AnyDeskDownloadUrl" value="$URL/downloads/AnyDesk.exe" />
  <add key="NotificationHubUrl" value="$URL/notificationHub" />
</appSettings>
CONFIG

dotnet stubs/UpdateServer/bin/Debug/net10.0/UpdateServer.dll --urls "$URL" > stub-server.log 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break
    sleep 0.2
done

export PATH="$PWD/stubs/explorer:$PATH"
if [ -n "$DISPLAY" ]; then
    mono "$OUT/TorreNo.exe"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$OUT/TorreNo.exe"
fi
