#!/bin/bash
# Builds the stand-in of Windows' IpHlpApi.dll (iphlpapi.c) and installs it on the library path as
# /usr/local/lib/libiphlpapi.so, where the dllmap of RuntimeDeployTool.dll.config finds it under
# Mono. Run as root; needs gcc.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -Wall -o /usr/local/lib/libiphlpapi.so iphlpapi.c
ldconfig
