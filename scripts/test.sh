#!/usr/bin/env bash
# Builds the solution and runs all tests against a private MariaDB on 127.0.0.1:13306.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
bash "$ROOT/scripts/setup.sh"
bash "$ROOT/scripts/db.sh" start
trap 'bash "$ROOT/scripts/db.sh" stop' EXIT
dotnet build "$ROOT/ValmeVan.sln" -v q -clp:NoSummary
dotnet test "$ROOT/ValmeVan.sln" --no-build "$@"
