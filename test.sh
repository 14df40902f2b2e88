#!/usr/bin/env bash
# Builds every project of PhotoApp.sln, then runs the xunit tests under Mono (in a virtual X display,
# for the Windows Forms tools).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build PhotoApp.sln -c Debug -nologo -clp:ErrorsOnly
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
