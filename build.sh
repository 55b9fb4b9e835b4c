#!/usr/bin/env bash
# Builds every part, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
dotnet build stubs/Host/HostExample.csproj
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
