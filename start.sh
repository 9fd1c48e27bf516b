#!/usr/bin/env bash
# The start: MariaDB up with the schema (installed where missing), the servers of stubs/Server on a local
# port serving DATA_FOLDER, then the example host reading the app's messages from standard input.
# usage: bash start.sh [DATA_FOLDER] [--editor]      DATA_FOLDER defaults to ./data, PORT to 8765
set -euo pipefail
cd "$(dirname "$0")"
data=data
editor=
for arg in "$@"; do
  if [ "$arg" = "--editor" ]; then editor=--editor; else data=$arg; fi
done
port=${PORT:-8765}
conn=${PELNERO_DB:-"Server=127.0.0.1;Port=3306;User ID=pelnero;Password=pelnero;Database=pelnero"}
data=$(realpath -m "$data")
mkdir -p "$data/face_data"

bash stubs/Server/mariadb.sh
dotnet build -nologo -v q stubs/Server/Server.csproj >/dev/null
dotnet build -nologo -v q example/Example.csproj >/dev/null

dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" "$data" "$conn" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 1 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.1
done

dotnet example/bin/Debug/net10.0/Example.dll "127.0.0.1:$port" "$data-app" $editor
