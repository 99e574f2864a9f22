#!/usr/bin/env bash
# Starts the tray program with the stand-ins it needs (see README): builds it if not built yet,
# uses $DISPLAY or starts Xvfb with a system tray, loads the user32.dll stand-in, starts the
# update server stand-in serving stubs/UpdateServer/versions, and runs the program through an
# executable named NotifyTunes. A second start finds the first copy running and exits at once.
root=$(cd "$(dirname "$0")" && pwd)
bin="$root/tnpApp/bin/Debug/net48"
[ -f "$bin/NotifyTunes.exe" ] || dotnet build "$root/NotifyTunes.slnx" >/dev/null || exit 1
started=()
if [ -z "$DISPLAY" ]; then
	export DISPLAY=${XVFB_DISPLAY:-:57}
	Xvfb "$DISPLAY" -screen 0 1024x768x24 -nolisten tcp >/dev/null 2>&1 &
	started+=($!)
	sleep 1
	trayer --edge top --align right --widthtype pixel --width 100 --height 24 >/dev/null 2>&1 &
	started+=($!)
	sleep 1
fi
export LD_LIBRARY_PATH="$root/stubs/user32/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
port=${UPDATE_SERVER_PORT:-28291}
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
	mono "$root/stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe" "${UPDATE_VERSIONS:-$root/stubs/UpdateServer/versions}" "$port" >/dev/null &
	started+=($!)
fi
export http_proxy="http://127.0.0.1:$port"
[ -x "$bin/NotifyTunes" ] || cp /usr/bin/mono-sgen "$bin/NotifyTunes"
"$bin/NotifyTunes" "$bin/NotifyTunes.exe"
status=$?
# The stand-ins first, the X server it started last.
for (( i=${#started[@]}-1; i>=0; i-- )); do
	kill "${started[i]}" 2>/dev/null && sleep 0.3
done
exit $status
