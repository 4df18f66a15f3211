#!/usr/bin/env bash
# Builds the host stand-in and runs it under Mono; stdin/stdout pass straight through.
set -euo pipefail
dir=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1
log=$(mktemp)
if ! dotnet build "$dir/stubs/Host/Host.csproj" -nologo </dev/null >"$log" 2>&1; then
  cat "$log" >&2; rm -f "$log"; exit 1
fi
rm -f "$log"
# The plug-in opens real forms: without a display they open on a virtual one.
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then
  exec xvfb-run -a mono "$dir/stubs/Host/bin/Debug/net48/Host.exe" "$@"
fi
exec mono "$dir/stubs/Host/bin/Debug/net48/Host.exe" "$@"
