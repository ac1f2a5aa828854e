#!/bin/sh
# Builds the whole solution (native stand-ins included) and runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build Backend.sln
LD_PRELOAD="$PWD/stubs/bin/native/libmodemlines.so" dotnet test Backend.sln --no-build
