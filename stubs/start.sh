#!/usr/bin/env bash
# Starts, idempotently, what the program needs on this machine in place of what can't be had:
# the host names mp.weixin.qq.com and www.baidu.com pointed at 127.0.0.1, a self-signed certificate
# for mp.weixin.qq.com that Mono trusts, the stand-in back end (weixin_server.py, ports 443 and 80),
# MariaDB with the database weixin, its user and the schema of src/weinxin_test/weixin.sql, and a
# font for the window's text.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run="$here/run"
mkdir -p "$run"

grep -q 'mp\.weixin\.qq\.com' /etc/hosts || echo '127.0.0.1 mp.weixin.qq.com www.baidu.com' >> /etc/hosts

if [ ! -f "$run/cert.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=mp.weixin.qq.com \
    -addext subjectAltName=DNS:mp.weixin.qq.com -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
fi
# cert-sync keeps a trusted certificate of the same subject that an older cert.pem left: drop it first.
rm -f "$HOME/.config/.mono/new-certs/Trust/$(openssl x509 -noout -subject_hash -in "$run/cert.pem").0"
cert-sync --user "$run/cert.pem" >/dev/null

# Under Mono the window's 宋体 falls back to a font too tall for its buttons' text: use AR PL UMing.
fonts="$HOME/.config/fontconfig/conf.d"
mkdir -p "$fonts"
echo '<fontconfig><alias><family>宋体</family><prefer><family>AR PL UMing CN</family></prefer></alias></fontconfig>' \
  > "$fonts/60-weinxin_test.conf"

if ! (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; then
  nohup python3 "$here/weixin_server.py" "$run/cert.pem" "$run/key.pem" > "$run/server.log" 2>&1 &
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null && break; sleep 0.2; done
fi

if ! mysqladmin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  nohup mysqld_safe > "$run/mysqld.log" 2>&1 &
  for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 0.5; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS weixin CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'weixin'@'%' IDENTIFIED BY 'weixin';
  GRANT ALL ON weixin.* TO 'weixin'@'%';"
mysql weixin < "$here/../src/weinxin_test/weixin.sql"
