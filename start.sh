#!/usr/bin/env bash
# Starts the program under Mono from the working folder run/ (its default save root "C:\" becomes
# run/C:/), with the host stand-ins on PATH, the pseudo-terminal helper preloaded and Mono's managed
# file watcher (its inotify watcher misses paths with backslashes).
cd "$(dirname "$0")"
root=$PWD
mkdir -p run && cd run
PATH=$root/stubs/host:$PATH MONO_IOMAP=all MONO_MANAGED_WATCHER=1 LD_PRELOAD=$root/stubs/build/ptyserial.so \
    exec mono "$root/src/bin/Debug/net48/NorleNor.exe" "$@"
