#!/usr/bin/env python3
# Stand-in for VirtualControlAPI.py, the device tool of the virtual control products, which the
# plug-in uploads to the device and runs as `sudo python3 ~/VirtualControlAPI.py <arguments>`
# (src/ELREVIA/VirtualPlcCommunicator/VirtualControlClient.cs). It keeps the instances, their
# configurations and the imported container images in a state file under /var/opt/elreviavcontrol
# and does their bookkeeping; no container is run. Exit codes are those of ErrorCodes.cs, errors go
# to stderr as "ERROR: ...", and `--json` asks for JSON on stdout. Python 3 standard library only.
import argparse
import copy
import fcntl
import hashlib
import json
import os
import re
import shutil
import socket
import struct
import sys
import tarfile
import zipfile
from datetime import datetime

VERSION = "1.0.0"
BASE = "/var/opt/elreviavcontrol"
STATE = os.path.join(BASE, "state.json")
INSTANCES = os.path.join(BASE, "instances")

ERR_FAILED, ERR_PERMISSION, ERR_FILENOTFOUND, ERR_USER_ABORT = 1, 2, 4, 5
ERR_INSTANCENAME_INVALID, ERR_INSTANCE_EXISTS, ERR_INSTANCE_RUNNING = 10, 11, 12
ERR_CONFIG_INVALID_KEY, ERR_CONFIG_INVALID_VALUE, ERR_CONFIG_INVALID_JSON = 21, 22, 23
ERR_IMAGE_USED_BY_INSTANCE = 30
IDLE, RUNNING = 1, 2

# Indexed by ProductType (Runtime, Gateway, SafetyRuntime, SafetyTimeprovider).
PRODUCT_TYPES = ["Runtime", "Gateway", "SafetyRuntime", "SafetyTimeprovider"]
PRODUCTS = ["elreviacontrol", "elreviaedge", "elreviasafecontrol", "elreviasafetimeprovider"]
NAME = re.compile(r"^[a-zA-Z0-9][a-zA-Z0-9_.-]+$")
NIC = re.compile(r"^[a-zA-Z0-9\-.]+(/[0-9]{1,3}(\.[0-9]{1,3}){3})?(/([1-2][0-9]|3[0-2]|[0-9]))?$")
LISTS = ("Capabilities", "Ports", "Mounts", "Dependencies")
BOOLS = ("Autostart", "StartInMaintenanceMode")
TEXTS = ("Technology", "Hostname", "Image", "Nic", "NicIp", "LicenseServer", "Ipc", "Network", "GenericCommands")
KEYS = {key.lower(): key for key in LISTS + BOOLS + TEXTS + ("ProductType",)}

# Work done only once the new state is saved: logs, instance folders.
after = []


class ApiError(Exception):
    def __init__(self, code, text):
        super().__init__(text)
        self.code = code


def load():
    try:
        with open(STATE) as f:
            return json.load(f)
    except FileNotFoundError:
        return {"Images": {}, "Instances": {}}


def save(state):
    if not state["Images"] and not state["Instances"]:
        shutil.rmtree(BASE, ignore_errors=True)
        return
    os.makedirs(BASE, exist_ok=True)
    with open(STATE + ".tmp", "w") as f:
        json.dump(state, f, indent=1)
    os.replace(STATE + ".tmp", STATE)


def instance(state, name):
    if name not in state["Instances"]:
        raise ApiError(ERR_INSTANCENAME_INVALID, "no instance named '%s'" % name)
    return state["Instances"][name]


def new_name(state, name):
    if not NAME.match(name):
        raise ApiError(ERR_INSTANCENAME_INVALID, "invalid instance name '%s'" % name)
    if name in state["Instances"]:
        raise ApiError(ERR_INSTANCE_EXISTS, "instance '%s' exists already" % name)


def log(state, name, text):
    """The instance's product log, data/<product>/<product>.log, as the plug-in reads it."""
    product = PRODUCTS[state["Instances"][name]["Config"]["ProductType"]]
    folder = os.path.join(INSTANCES, name, "data", product)

    def write():
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, product + ".log"), "a") as f:
            f.write("%s %s\n" % (datetime.now().isoformat(" ", "seconds"), text))
    after.append(write)


def add(state, name, product_type):
    new_name(state, name)
    state["Instances"][name] = {"Status": IDLE, "Config": {
        "Technology": "SL08", "Hostname": name, "Capabilities": [], "Ports": [], "Mounts": [], "Image": "",
        "Nic": "", "NicIp": "", "LicenseServer": "", "Autostart": "false", "ProductType": product_type,
        "Ipc": "", "Dependencies": [], "Network": "", "GenericCommands": "", "StartInMaintenanceMode": "false"}}
    log(state, name, "instance %s created (%s)" % (name, PRODUCT_TYPES[product_type]))
    return name


def configure(state, name, text):
    inst = instance(state, name)
    if inst["Status"] == RUNNING:
        raise ApiError(ERR_INSTANCE_RUNNING, "instance '%s' is running; stop it first" % name)
    try:
        changes = json.loads(text)
    except ValueError as e:
        raise ApiError(ERR_CONFIG_INVALID_JSON, "invalid JSON: %s" % e)
    if not isinstance(changes, dict):
        raise ApiError(ERR_CONFIG_INVALID_JSON, "a JSON object is expected")
    config = dict(inst["Config"])
    for given, value in changes.items():
        key = KEYS.get(given.lower())
        if key is None:
            raise ApiError(ERR_CONFIG_INVALID_KEY, "unknown key '%s'" % given)
        if value is None:
            continue
        if key == "ProductType":
            value = PRODUCT_TYPES.index(value) if value in PRODUCT_TYPES else value
            valid = value == config[key]
        elif key in LISTS:
            valid = isinstance(value, list) and all(isinstance(v, str) for v in value)
        elif key in BOOLS:
            value = str(value).lower()
            valid = value in ("true", "false")
        else:
            valid = isinstance(value, str)
        if not valid:
            raise ApiError(ERR_CONFIG_INVALID_VALUE, "invalid value of %s: %s" % (key, json.dumps(value)))
        config[key] = value
    if config["Image"] and config["Image"] not in state["Images"]:
        raise ApiError(ERR_CONFIG_INVALID_VALUE, "no image '%s' is installed" % config["Image"])
    for dependency in filter(None, config["Dependencies"]):
        if dependency == name or dependency not in state["Instances"]:
            raise ApiError(ERR_CONFIG_INVALID_VALUE, "invalid dependency '%s'" % dependency)
    for nic in filter(None, config["Nic"].split(",")):
        if not NIC.match(nic) or nic.split("/")[0] not in adapters(state):
            raise ApiError(ERR_CONFIG_INVALID_VALUE, "no network adapter '%s' on this device" % nic)
    inst["Config"] = config
    log(state, name, "configuration changed: " + ", ".join(changes))


def start(state, names, maintenance):
    """Starts each instance after the instances it depends on."""
    started = []

    def run(name, path):
        inst = instance(state, name)
        if name in path:
            raise ApiError(ERR_FAILED, "circular dependency: " + "->".join(path + [name]))
        for dependency in filter(None, inst["Config"]["Dependencies"]):
            run(dependency, path + [name])
        if inst["Status"] != RUNNING:
            if inst["Config"]["Image"] not in state["Images"]:
                raise ApiError(ERR_FAILED, "instance '%s' has no installed image" % name)
            inst["Status"] = RUNNING
            started.append(name)
            log(state, name, "started from image %s%s" % (inst["Config"]["Image"], " in maintenance mode" if maintenance else ""))
    for name in names:
        run(name, [])
    return started


def stop(state, names):
    """Stops each instance after the running instances that depend on it."""
    stopped = []

    def halt(name):
        if instance(state, name)["Status"] != RUNNING:
            return
        state["Instances"][name]["Status"] = IDLE
        for other, inst in state["Instances"].items():
            if name in inst["Config"]["Dependencies"]:
                halt(other)
        stopped.append(name)
        log(state, name, "stopped")
    for name in names:
        halt(name)
    return stopped


def delete(state, names):
    for name in names:
        if instance(state, name)["Status"] == RUNNING:
            raise ApiError(ERR_INSTANCE_RUNNING, "instance '%s' is running; stop it first" % name)
        del state["Instances"][name]
        after.append(lambda folder=os.path.join(INSTANCES, name): shutil.rmtree(folder, ignore_errors=True))
    return names


def purge(state, yes):
    if not yes:
        sys.stderr.write("Delete all instances and images? [y/N] ")
    if not yes and sys.stdin.readline().strip().lower() != "y":
        raise ApiError(ERR_USER_ABORT, "aborted by the user")
    state["Images"].clear()
    state["Instances"].clear()


def copy_instance(state, name, new):
    source = instance(state, name)
    new_name(state, new)
    state["Instances"][new] = {"Status": IDLE, "Config": copy.deepcopy(source["Config"])}
    after.append(lambda: shutil.copytree(os.path.join(INSTANCES, name), os.path.join(INSTANCES, new), dirs_exist_ok=True))
    log(state, new, "copied from instance %s" % name)
    return new


def export_instance(state, name, path):
    """A zip of the configuration (instance.json) and the instance's data folder."""
    config = instance(state, name)["Config"]
    folder = os.path.join(INSTANCES, name)
    with zipfile.ZipFile(path, "w", zipfile.ZIP_DEFLATED) as archive:
        archive.writestr("instance.json", json.dumps(config, indent=1))
        for root, _, files in os.walk(folder):
            for file in files:
                archive.write(os.path.join(root, file), os.path.relpath(os.path.join(root, file), folder))
    # The file belongs to the user who called sudo, who downloads and removes it.
    if "SUDO_UID" in os.environ:
        os.chown(path, int(os.environ["SUDO_UID"]), int(os.environ["SUDO_GID"]))
    return path


def import_instance(state, name, path):
    new_name(state, name)
    try:
        archive = zipfile.ZipFile(path)
        config = json.loads(archive.read("instance.json"))
        PRODUCTS[config["ProductType"]]
    except (zipfile.BadZipFile, KeyError, ValueError, TypeError, IndexError) as e:
        raise ApiError(ERR_FAILED, "%s is no exported instance: %s" % (path, e))
    state["Instances"][name] = {"Status": IDLE, "Config": config}
    members = [member for member in archive.namelist() if member != "instance.json"]
    after.append(lambda: archive.extractall(os.path.join(INSTANCES, name), members))
    log(state, name, "imported from %s" % os.path.basename(path))
    return name


def import_image(state, path):
    """A container image archive: manifest.json names the config file and the repository tags."""
    try:
        with tarfile.open(path) as archive:
            manifest = json.load(archive.extractfile("manifest.json"))[0]
            image_id = hashlib.sha256(archive.extractfile(manifest["Config"]).read()).hexdigest()[:12]
            tags = manifest["RepoTags"]
    except (tarfile.TarError, KeyError, ValueError, TypeError, IndexError, AttributeError) as e:
        raise ApiError(ERR_FAILED, "%s is no container image archive: %s" % (path, e))
    for tag in tags:
        repository, _, version = tag.rpartition(":")
        state["Images"][tag] = {"Tag": version, "Id": image_id, "Image": repository}
    return tags


def remove_images(state, keys):
    for key in keys:
        if key not in state["Images"]:
            raise ApiError(ERR_FAILED, "no image '%s'" % key)
        users = [name for name, inst in state["Instances"].items() if inst["Config"]["Image"] == key]
        if users:
            raise ApiError(ERR_IMAGE_USED_BY_INSTANCE, "image '%s' is used by %s" % (key, ", ".join(users)))
        del state["Images"][key]
    return keys


def adapters(state):
    """The device's own network interfaces (loopback aside) and the instances bound to them."""
    result = {}
    for ifname in sorted(os.listdir("/sys/class/net")):
        if ifname == "lo":
            continue
        bound = [name for name, inst in state["Instances"].items()
                 if ifname in [nic.split("/")[0] for nic in inst["Config"]["Nic"].split(",")]]
        result[ifname] = {"Mac": read("/sys/class/net/%s/address" % ifname), "Ip": ipv4(ifname),
                          "State": read("/sys/class/net/%s/operstate" % ifname), "Bind": ",".join(bound), "Ifname": ifname}
    return result


def read(path):
    try:
        with open(path) as f:
            return f.read().strip()
    except OSError:
        return ""


def ipv4(ifname):
    with socket.socket(socket.AF_INET, socket.SOCK_DGRAM) as s:
        try:
            # SIOCGIFADDR: the interface's IPv4 address.
            return socket.inet_ntoa(fcntl.ioctl(s.fileno(), 0x8915, struct.pack("256s", ifname[:15].encode()))[20:24])
        except OSError:
            return ""


class Parser(argparse.ArgumentParser):
    def error(self, message):
        self.print_usage(sys.stderr)
        sys.stderr.write("ERROR: %s\n" % message)
        sys.exit(ERR_FAILED)


def parser():
    p = Parser(prog="VirtualControlAPI.py", description="Manage virtual control instances and their container images.")
    action = p.add_mutually_exclusive_group(required=True)
    action.add_argument("--version", action="store_true", help="print the version of this tool")
    action.add_argument("--list", action="store_true", help="list the instances")
    action.add_argument("-g", "--get-config", metavar="NAME", help="print the configuration of an instance")
    action.add_argument("-a", "--add", metavar="NAME", help="add an instance")
    action.add_argument("--configure-json", nargs=2, metavar=("NAME", "JSON"), help="change the configuration of an instance")
    action.add_argument("-r", "--run", nargs="+", metavar="NAME", help="start instances and their dependencies")
    action.add_argument("--run-all", action="store_true", help="start all instances without autostart")
    action.add_argument("-s", "--stop", nargs="+", metavar="NAME", help="stop instances and the instances that depend on them")
    action.add_argument("--stop-all", action="store_true", help="stop all instances")
    action.add_argument("-d", "--delete", nargs="+", metavar="NAME", help="delete instances")
    action.add_argument("--delete-all", action="store_true", help="delete all instances")
    action.add_argument("--purge", action="store_true", help="delete all instances and images")
    action.add_argument("--copy-instance", nargs=2, metavar=("NAME", "NEWNAME"), help="copy an instance")
    action.add_argument("--export-instance", nargs=2, metavar=("NAME", "ZIP"), help="export an instance to a zip file")
    action.add_argument("--import-instance", nargs=2, metavar=("NAME", "ZIP"), help="import an instance from a zip file")
    action.add_argument("--list-images", action="store_true", help="list the container images")
    action.add_argument("--import-image", metavar="ARCHIVE", help="import a container image archive (.tar.gz)")
    action.add_argument("--remove-image", nargs="+", metavar="IMAGE", help="remove container images")
    action.add_argument("--remove-all-images", action="store_true", help="remove the container images no instance uses")
    action.add_argument("--show-networkadapters", action="store_true", help="list the network adapters")
    product = p.add_mutually_exclusive_group()
    product.add_argument("--gateway", dest="product_type", action="store_const", const=1, default=0)
    product.add_argument("--safety", dest="product_type", action="store_const", const=2)
    product.add_argument("--timeprovider", dest="product_type", action="store_const", const=3)
    p.add_argument("--maintenance-mode", action="store_true", help="start in maintenance mode")
    p.add_argument("-y", "--yes", action="store_true", help="do not ask before purging")
    p.add_argument("--json", action="store_true", help="answer in JSON")
    return p


def dispatch(a, state):
    if a.version:
        return VERSION
    if a.list:
        return {name: {"Status": inst["Status"], "Image": inst["Config"]["Image"], "ProductType": inst["Config"]["ProductType"]}
                for name, inst in state["Instances"].items()}
    if a.get_config:
        return instance(state, a.get_config)["Config"]
    if a.add:
        return add(state, a.add, a.product_type)
    if a.configure_json:
        return configure(state, *a.configure_json)
    if a.run:
        return start(state, a.run, a.maintenance_mode)
    if a.run_all:
        return start(state, [n for n, i in state["Instances"].items() if i["Config"]["Autostart"] != "true"], False)
    if a.stop:
        return stop(state, a.stop)
    if a.stop_all:
        return stop(state, list(state["Instances"]))
    if a.delete:
        return delete(state, a.delete)
    if a.delete_all:
        return delete(state, list(state["Instances"]))
    if a.purge:
        return purge(state, a.yes)
    if a.copy_instance:
        return copy_instance(state, *a.copy_instance)
    if a.export_instance:
        return export_instance(state, *a.export_instance)
    if a.import_instance:
        return import_instance(state, *a.import_instance)
    if a.list_images:
        return state["Images"]
    if a.import_image:
        return import_image(state, a.import_image)
    if a.remove_image:
        return remove_images(state, a.remove_image)
    if a.remove_all_images:
        used = [inst["Config"]["Image"] for inst in state["Instances"].values()]
        return remove_images(state, [key for key in state["Images"] if key not in used])
    return adapters(state)


def main():
    args = parser().parse_args()
    try:
        if os.geteuid() != 0:
            raise ApiError(ERR_PERMISSION, "VirtualControlAPI.py must run as root (sudo)")
        state = load()
        before = json.dumps(state)
        result = dispatch(args, state)
        if json.dumps(state) != before:
            save(state)
        for work in after:
            work()
    except ApiError as e:
        sys.stderr.write("ERROR: %s\n" % e)
        return e.code
    except OSError as e:
        sys.stderr.write("ERROR: %s\n" % e)
        return ERR_FILENOTFOUND if isinstance(e, FileNotFoundError) else ERR_FAILED
    if args.json:
        print(json.dumps(result, indent=1))
    elif isinstance(result, dict):
        for key, value in result.items():
            print(key, " ".join(str(v) for v in value.values()) if isinstance(value, dict) else value)
    elif isinstance(result, list):
        print("\n".join(result))
    elif result is not None:
        print(result)
    return 0


if __name__ == "__main__":
    sys.exit(main())
