#!/bin/bash
# Builds everything and runs the tests under Mono (the window tests under Xvfb when there is no display); ends with "N passed, N failed".
set -e
cd "$(dirname "$0")"
dotnet build examples/SdkExample -nologo -v q
dotnet build tests/Evrinex.MultiPlatformSDK.Embed.Tests -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all
display=()
if [ -z "${DISPLAY:-}" ]; then display=(xvfb-run -a -s "-screen 0 1024x768x24"); fi
status=0
timeout 1800 "${display[@]}" mono "$runner" tests/Evrinex.MultiPlatformSDK.Embed.Tests/bin/Debug/net48/Evrinex.MultiPlatformSDK.Embed.Tests.dll -noshadow -xml tests/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
runs = ET.parse('tests/results.xml').getroot().findall('assembly')
count = lambda key: sum(int(a.get(key, 0)) for a in runs)
print('%d passed, %d failed, %d skipped' % (count('passed'), count('failed') + count('errors'), count('skipped')))
PY
exit $status
