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
# product <delivery folder> <package> <config file> <log file> <version>...: one stand-in package a
# version, named as Package.ParsePackageFileName expects. It holds the SysV script that the
# product's SysVInit drives (status answers "<package> running" / "<package> not running", the
# state lies in /run, start and stop write the log), the config file the product reads (a conffile)
# and maintainer scripts that start the service after install, stop it before removal and drop
# the log on purge. The config's text comes on standard input; an empty config name makes none.
product() {
    local dir="$ROOT/$1" name="${1%%/*}" pkg="$2" cfg="$3" log="$4" text; shift 4
    text="$(cat)"
    mkdir -p "$dir"
    for version in "$@"; do
        local deb="$dir/${pkg}_${version}_$ARCH.deb" tmp
        [ "$deb" -nt "$0" ] && continue
        tmp="$(mktemp -d)"
        mkdir -p "$tmp/DEBIAN" "$tmp/etc/init.d" "$tmp/etc/$pkg"
        printf 'Package: %s\nVersion: %s\nArchitecture: %s\nMaintainer: stand-in <stand-in@localhost>\nDescription: stand-in of %s\n' \
            "$pkg" "$version" "$ARCH" "$name" > "$tmp/DEBIAN/control"
        [ -z "$cfg" ] || echo "/etc/$pkg/$cfg" > "$tmp/DEBIAN/conffiles"
        printf '#!/bin/sh\n/etc/init.d/%s start\n' "$pkg" > "$tmp/DEBIAN/postinst"
        printf '#!/bin/sh\n/etc/init.d/%s stop\n' "$pkg" > "$tmp/DEBIAN/prerm"
        printf '#!/bin/sh\n[ "$1" != purge ] || rm -rf %s\n' "${log%/*}" > "$tmp/DEBIAN/postrm"
        cat > "$tmp/etc/init.d/$pkg" <<SCRIPT
#!/bin/sh
# Stand-in of the $pkg service ($version): no runtime runs, its state lies in /run.
case "\$1" in
    start) mkdir -p "${log%/*}"; touch /run/$pkg.running; echo "\$(date '+%F %T') $pkg $version started" >> $log ;;
    stop) rm -f /run/$pkg.running; [ ! -d "${log%/*}" ] || echo "\$(date '+%F %T') $pkg $version stopped" >> $log ;;
    status) [ -f /run/$pkg.running ] && echo "$pkg running" || echo "$pkg not running" ;;
    *) echo "usage: \$0 start|stop|status" >&2; exit 1 ;;
esac
SCRIPT
        [ -z "$cfg" ] || echo "$text" > "$tmp/etc/$pkg/$cfg"
        chmod 755 "$tmp" "$tmp/etc/init.d/$pkg" "$tmp/DEBIAN/postinst" "$tmp/DEBIAN/prerm" "$tmp/DEBIAN/postrm"
        dpkg-deb --root-owner-group -Zgzip --build "$tmp" "$deb" >/dev/null
        rm -rf "$tmp"
    done
}

# The runtime of this machine's architecture (LinuxSL or LinuxARM64; its install first needs the
# licence runtime, of which no stand-in is made), with a boot application in its config.
case "$ARCH" in
    arm64) runtime="ELREVIA Control for Linux ARM64 SL/Delivery/linuxarm64" ;;
    *) runtime="ELREVIA Control for Linux SL/Delivery/linux" ;;
esac
product "$runtime" elreviacontrol ELREVIAControl.cfg /var/opt/elrevia/elreviacontrol.log 4.9.0.0 <<CFG
;${runtime##*/}
[CmpApp]
Bootproject.RetainMismatch.Init=1
Application.1=Application
CFG
# The Edge gateway, in two versions for an update.
product "ELREVIA Edge Gateway for Linux/Delivery" elreviaedge Gateway.cfg /var/opt/elreviaedge/elreviaedge.log 4.8.0.0 4.9.0.0 <<CFG
[CmpEdgeGateway]
MaintenanceMode=0
CFG
# The licence server, a product with web management (its install, too, stops at the licence-runtime
# check; its service is the licence runtime's).
product "ELREVIA LicenseServer for Linux SL/Delivery" elrevialicenseserver "" /var/opt/elrevialicenseserver/elrevialicenseserver.log 4.9.0.0 </dev/null

# --- Virtual control: the device tool and container image archives ---
# The device tool's stand-in, uploaded by the plug-in from here after each device-info update.
VC="$ROOT/ELREVIA Virtual Control for Linux SL/Delivery"
VSC="$ROOT/ELREVIA Virtual Safe Control SL/Delivery"
install -D -m 644 "$HERE/VirtualControlAPI.py" "$VC/virtuallinux/VirtualControlAPI.py"
# Image archives named as Image.ParseImageFile expects (Docker_<product>_<package>_<a.b.c.d>_<arch>.tar.gz),
# holding what an image import reads: manifest.json (config file, repository tag) and the config.
image() {
    local dir="$1/docker" tmp
    tmp="$(mktemp -d)"
    printf '{"architecture":"%s","os":"linux","config":{"Labels":{"image":"%s_%s:%s"}}}\n' "$ARCH" "$2" "$3" "$4" > "$tmp/config.json"
    printf '[{"Config":"config.json","RepoTags":["%s_%s:%s"],"Layers":[]}]\n' "$2" "$3" "$4" > "$tmp/manifest.json"
    mkdir -p "$dir"
    tar -czf "$dir/Docker_$2_$3_$4_$ARCH.tar.gz" -C "$tmp" manifest.json config.json
    rm -rf "$tmp"
}
image "$VC" elreviacontrol virtuallinux 4.10.0.0
image "$VC" elreviaedge edge 4.10.0.0
image "$VSC" elreviasafecontrol linuxsafe 4.10.0.0
image "$VSC" elreviasafetimeprovider linuxsafetimeprovider 4.10.0.0

echo "delivery folders in $ROOT"
