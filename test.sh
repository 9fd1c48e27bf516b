#!/usr/bin/env bash
# Builds the solution and runs the tests: MariaDB is installed where missing, started and given the schema first.
set -uo pipefail
cd "$(dirname "$0")"
bash stubs/Server/mariadb.sh || exit 1
log=$(mktemp)
dotnet test RCVU3D.sln -nologo 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
# The plain closing line: "N passed, N failed".
summary=$(grep -E 'Failed: *[0-9]+, Passed: *[0-9]+' "$log" | tail -n 1)
passed=$(echo "$summary" | sed -E 's/.*Passed: *([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: *([0-9]+).*/\1/')
rm -f "$log"
echo "${passed:-0} passed, ${failed:-0} failed"
exit "$status"
