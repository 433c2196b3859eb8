#!/usr/bin/env bash
# Builds the portal and runs the tests; ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build src/portal/fentera.portal.csproj -nologo -v q || exit 1
out=$(dotnet test tests/fentera.tests.csproj -nologo 2>&1)
rc=$?
echo "$out"
summary=$(echo "$out" | grep -E "Failed: +[0-9]+, Passed: +[0-9]+" | tail -1)
passed=$(echo "$summary" | sed -E 's/.*Passed: +([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: +([0-9]+),.*/\1/')
echo "${passed:-0} passed, ${failed:-0} failed"
[ -n "$summary" ] && exit $rc || exit 1
