#!/usr/bin/env bash
# Starts the two EFTSRV stand-ins (server A on 127.0.0.1, server B on 127.0.0.2, same port),
# runs the Hierarchy example against server A, then stops the stand-ins.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${1:-7100}"
dotnet build -nologo -v q -clp:ErrorsOnly stubs/EftSrvStub/EftSrvStub.csproj
dotnet build -nologo -v q -clp:ErrorsOnly examples/Hierarchy/Hierarchy.csproj
stub=stubs/EftSrvStub/bin/Debug/net48
mono "$stub/EftSrvStub.exe" 127.0.0.1 "$port" "$stub/seeds/serverA.txt" & a=$!
mono "$stub/EftSrvStub.exe" 127.0.0.2 "$port" "$stub/seeds/serverB.txt" & b=$!
trap 'kill $a $b' EXIT
sleep 2
mono examples/Hierarchy/bin/Debug/net48/Hierarchy.exe 127.0.0.1 "$port"
