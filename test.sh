#!/bin/sh
# Builds everything (the native stand-ins in stubs/ and every .NET project of the solution) and runs
# all tests under Mono. The last line is "N passed, N failed".
set -e
cd "$(dirname "$0")"
make -s -C stubs
dotnet build Motion.sln -nologo -v q -clp:ErrorsOnly
export MONO_IOMAP=all
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
rm -f bin/TestResults.xml
mono "$runner" bin/Tests.dll -noshadow -parallel none -xml bin/TestResults.xml || true
passed=$(sed -n 's/.*<assembly [^>]* passed="\([0-9]*\)".*/\1/p' bin/TestResults.xml)
failed=$(sed -n 's/.*<assembly [^>]* failed="\([0-9]*\)".*/\1/p' bin/TestResults.xml)
errors=$(sed -n 's/.*<assembly [^>]* errors="\([0-9]*\)".*/\1/p' bin/TestResults.xml)
failed=$(( ${failed:-1} + ${errors:-0} ))
echo "${passed:-0} passed, $failed failed"
[ "$failed" -eq 0 ]
