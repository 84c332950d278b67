#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb, xauth), builds the solution and, with "test", runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb)
command -v xauth >/dev/null 2>&1 || need+=(xauth)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi
dotnet build velridex.sln -c Release -nologo -v:minimal
if [ "${1:-}" = "test" ]; then
  runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe | head -1)
  export MONO_IOMAP=all
  xvfb-run -a mono "$runner" tests/bin/Release/net48/tests.dll
fi
