#!/usr/bin/env bash
# Starts the service: builds it if bin/SelfPaying.dll is missing, (re)makes the stand-in database
# (stubs/mariadb.sh), then runs fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:8080.
set -e
app=$(cd "$(dirname "$0")" && pwd)
top=$(dirname "$app")
[ -f "$app/bin/SelfPaying.dll" ] || dotnet build "$top/SelfPaying.sln"
bash "$top/stubs/mariadb.sh"
export MONO_IOMAP=all
pkill -f "fastcgi-mono-server4.exe /applications=/:$app" 2>/dev/null || true
[ -f /tmp/selfpaying-nginx.pid ] && nginx -p "$app" -c nginx.conf -s stop 2>/dev/null || true
nohup fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:9000 > /tmp/selfpaying-fastcgi.log 2>&1 &
nginx -p "$app" -c nginx.conf
for i in $(seq 1 60); do curl -sf -o /dev/null http://127.0.0.1:8080/PortForm.asmx && break; sleep 1; done
echo "SelfPaying answers on http://127.0.0.1:8080/PortForm.asmx"
echo "stop: pkill -f fastcgi-mono-server4; nginx -p $app -c nginx.conf -s stop"
