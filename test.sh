#!/usr/bin/env bash
# Builds the library, the host stand-in and the tests, then runs the xunit tests under Mono inside Xvfb.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1

dotnet build tests/Tests.csproj -nologo || { echo "build failed"; exit 1; }

cache=$(dotnet nuget locals global-packages -l 2>/dev/null | sed -n 's/^global-packages: *//p')
runner="${cache%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
[ -f "$runner" ] || runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
[ -f "$runner" ] || { echo "xunit.console.exe not found (restore of tests/Tests.csproj failed?)"; exit 1; }

log=$(mktemp)
# A home of its own, so that no dialog state saved by earlier runs (~/.mono) changes the forms the tests answer.
home=$(mktemp -d)
timeout "${TEST_TIMEOUT:-1800}" env HOME="$home" xvfb-run -a mono --debug "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@" 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}

# xunit's closing line: "Tests  Total: X, Errors: Y, Failed: Z, Skipped: W, Time: ..." (just "Total: 0" when no tests)
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
rm -rf "$log" "$home"
if [ -z "$summary" ]; then
  echo "no xunit summary found (runner exit code $rc)"
  exit 1
fi
num() { echo "$summary" | grep -oE "$1: [0-9]+" | grep -oE '[0-9]+' || echo 0; }
total=$(num Total); errors=$(num Errors); failed=$(num Failed); skipped=$(num Skipped)
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$rc" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
