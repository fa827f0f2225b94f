#!/usr/bin/env python3
"""Stand-in for the tool that writes config.ini (the program only reads it). Writes config.ini
beside the given exe: [MySql] Mysql, the connection string of the local MariaDB database that
start.sh makes, and [Weixin] ID, pwd, fakeid, timeout, the stand-in back end's account. Each value
is encrypted as Config.Decrypt reads it: AES-256-CBC (run by openssl), key the SHA256 and IV the MD5
of the machine key, Base64 text. The machine key is what the window builds from Computer: the MAC
address of the first network interface that is up and not loopback, the CPU id (empty where there
is no WMI) and the user name.

Usage: write_config.py EXE_DIR [KEY]   (KEY: encrypt for that key instead of this machine's)
"""
import hashlib
import json
import os
import pwd
import subprocess
import sys

HERE = os.path.dirname(os.path.abspath(__file__))
MYSQL = "Server=127.0.0.1;Port=3306;Database=weixin;Uid=weixin;Pwd=weixin;CharSet=utf8mb4;SslMode=None"


def read(nic, name):
    with open(os.path.join("/sys/class/net", nic, name)) as f:
        return f.read().strip()


def machine_key():
    mac = ""
    for nic in sorted(os.listdir("/sys/class/net"), key=lambda n: int(read(n, "ifindex"))):
        if read(nic, "operstate") == "up" and read(nic, "type") != "772":
            mac = read(nic, "address").replace(":", "").upper()
            break
    return mac + pwd.getpwuid(os.getuid()).pw_name


def encrypt(text, key):
    k = key.encode("utf-8")
    return subprocess.run(["openssl", "enc", "-aes-256-cbc", "-base64", "-A", "-K", hashlib.sha256(k).hexdigest(),
                           "-iv", hashlib.md5(k).hexdigest()], input=text.encode("utf-8"),
                          capture_output=True, check=True).stdout.decode()


def main():
    key = sys.argv[2] if len(sys.argv) > 2 else machine_key()
    with open(os.path.join(HERE, "weixin_data.json"), encoding="utf-8") as f:
        account = json.load(f)["account"]
    values = {"MySql": {"Mysql": MYSQL},
              "Weixin": {"ID": account["username"], "pwd": account["password"], "fakeid": account["fakeid"],
                         "timeout": "3"}}
    with open(os.path.join(sys.argv[1], "config.ini"), "w") as f:
        for section, pairs in values.items():
            f.write("[%s]\n" % section)
            f.writelines("%s=%s\n" % (k, encrypt(v, key)) for k, v in pairs.items())


if __name__ == "__main__":
    main()
