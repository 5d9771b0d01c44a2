#!/usr/bin/env bash
# Starts the database with the schema afresh, builds the library and runs all tests.
set -euo pipefail
source "$(dirname "${BASH_SOURCE[0]}")/db.sh"
dotnet test "$raiz/tests/Evlatia.DataLibrary.Tests.csproj"
