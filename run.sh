#!/usr/bin/env bash
# Builds, tests and starts SmartReports on Linux, under Mono and Xvfb, with the stand-ins in stubs/.
#   ./run.sh test                            install what is missing, build, run all tests
#   ./run.sh start                           start the program with its MongoDB stand-in
#   ./run.sh logserver FOLDER [ADDRESS] [TZ] serve FOLDER's log*.txt files as a machine would
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all

install() {
  if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb xauth
  fi
  # Mono knows only the IANA time zone ids; the program also asks for this Windows one.
  [ -e "/usr/share/zoneinfo/GMT Standard Time" ] || ln -sf /usr/share/zoneinfo/Europe/London "/usr/share/zoneinfo/GMT Standard Time"
  stubs/mongo/install.sh
}

mongo() {
  if ! (echo > /dev/tcp/127.0.0.1/27017) 2>/dev/null; then
    (cd stubs/mongo && nohup node start.mjs > "${TMPDIR:-/tmp}/smartreports-mongo.log" 2>&1 &)
    for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/27017) 2>/dev/null && return; sleep 0.2; done
    echo "MongoDB stand-in did not start" >&2; exit 1
  fi
}

# Starts Xvfb on a free display when there is none.
display() {
  [ -n "$DISPLAY" ] && return
  local n=90
  while [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
  Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp > /dev/null 2>&1 &
  trap "kill $!" EXIT
  export DISPLAY=":$n"
  for _ in $(seq 50); do [ -e "/tmp/.X11-unix/X$n" ] && return; sleep 0.2; done
}

case "$1" in
  test)
    install; mongo
    dotnet build tests/SmartReports.Tests -v q -nologo
    runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
    out="$(mktemp)"
    display
    (cd tests/SmartReports.Tests/bin/Debug/net48 && TZ=Europe/Berlin mono "$runner" SmartReports.Tests.dll -noshadow) 2>&1 | tee "$out" || true
    total=$(grep -oP 'Total: \K[0-9]+' "$out" | tail -1)
    failed=$(( $(grep -oP 'Errors: \K[0-9]+' "$out" | tail -1) + $(grep -oP 'Failed: \K[0-9]+' "$out" | tail -1) ))
    skipped=$(grep -oP 'Skipped: \K[0-9]+' "$out" | tail -1)
    echo "$(( total - failed - skipped )) passed, $failed failed"
    rm -f "$out"
    [ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
    ;;
  start)
    install; mongo
    dotnet build src -v q -nologo
    display
    mono src/bin/Debug/net48/SmartReports.exe
    ;;
  logserver)
    shift
    install
    dotnet build stubs/LogServer -v q -nologo
    mono stubs/LogServer/bin/Debug/net48/LogServer.exe "$@"
    ;;
  *)
    sed -n '2,5p' "$0"; exit 2
    ;;
esac
