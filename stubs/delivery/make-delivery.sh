#!/bin/bash
# Stand-in for the installation's delivery folders (ComponentManager.Singleton.RootFolder): builds
# small stand-in product packages, container image archives and the device tool into a root
# folder outside git. Usage: make-delivery.sh [root folder] (default: $HOST_ROOT_FOLDER or /tmp/rdt-root).
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="${1:-${HOST_ROOT_FOLDER:-/tmp/rdt-root}}"
ARCH="$(dpkg --print-architecture)"
mkdir -p "$ROOT"

# --- Product packages (Deployment and Operation tabs) ---

# --- Virtual control: the device tool and container image archives ---

echo "delivery folders in $ROOT"
