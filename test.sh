#!/usr/bin/env bash
# Builds every project of PhotoApp.sln, then runs the xunit tests under Mono (in a virtual X display,
# for the Windows Forms tools).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build PhotoApp.sln -c Debug -nologo -clp:ErrorsOnly
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@" | tee "$out"
rc=${PIPESTATUS[0]}
set -e
# The plain closing line: N passed, N failed.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" | tail -1 |
  while read -r t e f k; do echo "tests: $((t - e - f - k)) passed, $((e + f)) failed, $k skipped"; done
rm -f "$out"
exit $rc
