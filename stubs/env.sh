# Sourced by test.sh and start.sh: builds the Windows API stand-ins and puts them, and mshta, where
# Mono finds them. libkernel32.so goes in LD_PRELOAD because Mono maps kernel32.dll to its own
# symbols.
root=$(cd "$(dirname "$0")" && pwd)
make -s -C "$root/stubs/win32"
export PATH="$root/stubs:$PATH"
export LD_LIBRARY_PATH="$root/stubs/win32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export LD_PRELOAD="$root/stubs/win32/libkernel32.so"
