#!/usr/bin/env bash
# Builds the program, its tests and the stand-ins in stubs/, then runs the tests under Mono.
set -eo pipefail
cd "$(dirname "$0")"
root=$PWD
dotnet build tests/NorleNor.Tests -nologo -v q
dotnet build stubs/ArmUnit -nologo -v q
mkdir -p stubs/build
gcc -shared -fPIC -O2 -o stubs/build/ptyserial.so stubs/ptyserial.c -ldl
packages=${NUGET_PACKAGES:-$HOME/.nuget/packages}
export MONO_IOMAP=all LD_PRELOAD=$root/stubs/build/ptyserial.so PATH=$root/stubs/host:$PATH
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/NorleNor.Tests/bin/Debug/net48/NorleNor.Tests.dll -parallel none | tee /tmp/norlenor-tests.log
# The plain closing line: N passed, N failed.
awk '/Total:/ { gsub(",", ""); t = $3; f = $7 + $5; print t - f - $9 " passed, " f " failed" }' /tmp/norlenor-tests.log
