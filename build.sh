#!/usr/bin/env bash
# Builds every part, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
dotnet build stubs/Host/HostExample.csproj
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow -xml tests/bin/results.xml "$@"
python3 -c "import xml.etree.ElementTree as E; a = E.parse('tests/bin/results.xml').find('assembly'); print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')"
