#!/usr/bin/env bash
# Builds the site and the tests, serves a fresh copy of the site on 127.0.0.1:8090 as serve.sh does, and runs
# the tests under Mono against it.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/Tests.csproj" -nologo -v q -o "$here/bin/out"
export SITE_DIR=$(mktemp -d) SITE_URL=http://127.0.0.1:8090
PORT=8090 SITE=$SITE_DIR setsid bash "$here/../serve.sh" > "$SITE_DIR.log" 2>&1 &
server=$!
trap 'kill -- -$server 2>/dev/null' EXIT
for i in $(seq 60); do curl -s -o /dev/null "$SITE_URL/Admin.aspx?s10=s18" && break; sleep 1; done
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe "$here/bin/out/tests.dll"
