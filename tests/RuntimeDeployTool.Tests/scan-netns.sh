#!/bin/bash
# Network namespaces for the scan test, so that the scan never reaches this machine's network:
# rdt-scan, where the scan runs, and rdt-scan-host, which holds the gateway 10.213.77.2 and the
# test host 10.213.77.9, joined by a veth pair. rdt-scan's default route goes via the gateway, so its
# adapter has a gateway and the scan pings the hosts of 10.213.77.0/24 only, all of it inside these
# two namespaces. Mono's Ping resolves an address's name before it pings, so rdt-scan gets a hosts
# file naming each address of the subnet that the scan pings, .1 to .255 (`ip netns exec` puts
# /etc/netns/rdt-scan/hosts over /etc/hosts).
# Run as root: `scan-netns.sh up` (prints the test host's address and MAC) or `scan-netns.sh down`.
set -euo pipefail
NS=rdt-scan
HOST_NS=rdt-scan-host
GATEWAY_IP=10.213.77.2
HOST_IP=10.213.77.9
HOST_MAC=02:00:0a:d5:4d:02

case "${1:-}" in
up)
    if [ ! -e /run/netns/$NS ]; then
        ip netns add $NS
        ip netns add $HOST_NS
        ip link add rdt-scan0 netns $NS type veth peer name rdt-scan1 netns $HOST_NS address $HOST_MAC
        ip -n $NS addr add 10.213.77.1/24 dev rdt-scan0
        ip -n $HOST_NS addr add $GATEWAY_IP/24 dev rdt-scan1
        ip -n $HOST_NS addr add $HOST_IP/24 dev rdt-scan1
        ip -n $NS link set lo up
        ip -n $NS link set rdt-scan0 up
        ip -n $HOST_NS link set rdt-scan1 up
        ip -n $NS route add default via $GATEWAY_IP
    fi
    mkdir -p /etc/netns/$NS
    { cat /etc/hosts; for i in $(seq 1 255); do echo "10.213.77.$i rdt-scan-$i"; done; } > /etc/netns/$NS/hosts
    echo "$HOST_IP $HOST_MAC"
    ;;
down)
    ip netns del $NS 2>/dev/null || true
    ip netns del $HOST_NS 2>/dev/null || true
    rm -rf /etc/netns/$NS
    ;;
*)
    echo "usage: $0 up|down" >&2
    exit 2
    ;;
esac
