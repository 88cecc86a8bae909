#!/usr/bin/env bash
# Starts the program under Mono from the working folder run/ (its default save root "C:\" becomes
# run/C:/), with the host stand-ins on PATH and the pseudo-terminal helper preloaded.
cd "$(dirname "$0")"
root=$PWD
mkdir -p run && cd run
PATH=$root/stubs/host:$PATH MONO_IOMAP=all LD_PRELOAD=$root/stubs/build/ptyserial.so \
    exec mono "$root/src/bin/Debug/net48/NorleNor.exe" "$@"
