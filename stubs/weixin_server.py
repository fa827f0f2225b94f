#!/usr/bin/env python3
"""Stand-in for the two hosts that weixin.cs talks to and that can't be had here: the WeChat
public platform's web back end (mp.weixin.qq.com, HTTPS on 127.0.0.1:443) and the search page
(www.baidu.com, HTTP on 127.0.0.1:80). One account, its groups, followers, messages and news
items come from weixin_data.json; sessions, new messages and what was sent are kept in memory.

Its own calls, on either port: POST /stub/reset (back to the data file), POST /stub/receive
(fakeid, content: a follower sends the account a message), GET /stub/sent (what the account sent).

Usage: weixin_server.py CERT.pem KEY.pem
"""
import hashlib
import json
import os
import secrets
import ssl
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "weixin_data.json")
LOCK = threading.Lock()
STATE = {}


def reset():
    with open(DATA, encoding="utf-8") as f:
        data = json.load(f)
    STATE.clear()
    STATE.update(data=data, sessions={}, failures=0, sent=[])


def dumps(obj):
    return json.dumps(obj, ensure_ascii=False, separators=(",", ":"))


def error(ret, msg):
    return {"base_resp": {"ret": ret, "err_msg": msg}}


def follower(fakeid):
    return next((f for f in STATE["data"]["followers"] if f["fakeid"] == fakeid), None)


def messages(pred=lambda m: True):
    return sorted((m for m in STATE["data"]["messages"] if pred(m)), key=lambda m: -m["id"])


def full_message(m):
    """A message as the JSON calls give it: every field that CreateMessageInfo reads."""
    return {"id": str(m["id"]), "type": str(m["type"]), "fileId": "0", "hasReply": str(m.get("has_reply", 0)),
            "fakeId": m["fakeid"], "nickName": follower(m["fakeid"])["nickname"], "dateTime": str(m["time"]),
            "icon": "", "content": m["content"], "playLength": "0", "length": "0", "source": "",
            "starred": "0", "status": "4", "subtype": "0", "showType": "1", "desc": "", "title": "",
            "appName": "", "bcardNickName": "", "bcardUserName": "", "bcardFakeId": "0"}


def contact(fakeid):
    data = STATE["data"]
    who = follower(fakeid) or (data["account"] if fakeid == data["account"]["fakeid"] else None)
    if who is None:
        return error(-1, "no such user")
    return {"FakeId": who["fakeid"], "NickName": who["nickname"], "ReMarkName": who.get("remark", ""),
            "Username": who.get("username", ""), "Signature": who.get("signature", ""),
            "Country": who.get("country", ""), "Province": who.get("province", ""), "City": who.get("city", ""),
            "Sex": who.get("sex", 0), "GroupID": who.get("group", 0),
            "Groups": [{"GroupId": g["id"], "GroupName": g["name"]} for g in data["groups"]]}


def send(p):
    f = follower(p.get("tofakeid", ""))
    if f is None:
        return error(10703, "not fan")
    if not f["accept"]:
        return error(10700, "touser not accept")
    record = {"fakeid": f["fakeid"], "type": int(p.get("type", "1"))}
    if record["type"] == 10:
        if not any(n["appId"] == p.get("app_id") for n in STATE["data"]["news"]):
            return error(-2, "appmsg not exist")
        record["app_id"] = p["app_id"]
    else:
        record["content"] = p.get("content", "")
    STATE["sent"].append(record)
    for m in STATE["data"]["messages"]:
        if m["fakeid"] == f["fakeid"]:
            m["has_reply"] = 1
    return {"base_resp": {"ret": 0, "err_msg": "ok"}}


def login(p):
    account = STATE["data"]["account"]
    if STATE["failures"] >= 3:
        return {"Ret": 400, "ErrCode": -6, "ShowVerifyCode": 1, "ErrMsg": ""}, None
    if p.get("username") == account["username"] and \
            p.get("pwd") == hashlib.md5(account["password"].encode()).hexdigest():
        STATE["failures"] = 0
        sid, token = secrets.token_hex(8), str(secrets.randbelow(9 * 10 ** 8) + 10 ** 8)
        STATE["sessions"][sid] = token
        return {"Ret": 302, "ErrCode": 0, "ShowVerifyCode": 0,
                "ErrMsg": "/cgi-bin/home?t=home/index&lang=zh_CN&token=" + token}, sid
    STATE["failures"] += 1
    return {"Ret": 400, "ErrCode": -3, "ShowVerifyCode": 0, "ErrMsg": ""}, None


def json_call(name, p):
    """The POST calls of a logged-in session, answered with JSON."""
    if name == "getregions":
        return {"num": 1, "data": [{"id": "10186", "name": "北京"}]}
    if name == "singlesend":
        return send(p)
    if name == "getmessage":
        frommsgid = int(p.get("frommsgid") or 0)
        found = messages(lambda m: frommsgid <= 0 or m["id"] < frommsgid)
        offset = int(p.get("offset") or 0)
        return [full_message(m) for m in found[offset:offset + int(p.get("count") or 20)]]
    if name == "singlemsgpage":
        return [full_message(m) for m in messages(lambda m: m["fakeid"] == p.get("fromfakeid"))]
    if name == "getnewmsgnum":
        last = int(p.get("lastmsgid") or 0)
        return {"newTotalMsgCount": len(messages(lambda m: m["id"] > last))}
    if name == "getcontactinfo":
        return contact(p.get("fakeid", ""))
    return error(-1, "unknown call")


def page(name, p):
    """The GET pages of a logged-in session, with their data where weixin.cs looks for it."""
    data = STATE["data"]
    if name == "message":
        items = [{"id": m["id"], "type": m["type"], "fakeid": m["fakeid"],
                  "nick_name": follower(m["fakeid"])["nickname"], "date_time": m["time"], "content": m["content"],
                  "msg_status": 4, "has_reply": m.get("has_reply", 0)} for m in messages()]
        return "<script>wx.cgiData = %s;</script>" % dumps({"msg_item": items[:int(p.get("count") or 20)]})
    group = int(p.get("groupid") or 0)
    members = [f for f in data["followers"] if f["group"] == group]
    if name == "contactmanagepage":
        friends = [{"fakeId": f["fakeid"], "nickName": f["nickname"], "remarkName": f["remark"],
                    "groupId": f["group"]} for f in members]
        return '<script id="json-friendList" type="json/text">%s</script>' % dumps(friends)
    if name == "contactmanage":
        groups = [{"id": g["id"], "name": g["name"], "cnt": sum(f["group"] == g["id"] for f in data["followers"])}
                  for g in data["groups"]]
        contacts = [{"id": f["fakeid"], "nick_name": f["nickname"], "remark_name": f["remark"],
                     "group_id": f["group"]} for f in members[:int(p.get("pagesize") or 10)]]
        return "<script>wx.cgiData = %s;\nwx.cgiData.friendsList = %s;</script>" % (
            dumps({"groups": groups}), dumps({"contacts": contacts}))
    if name == "userinfopage":
        return '<script>var fakeid = "%s";</script>' % data["account"]["fakeid"]
    if name == "appmsg":
        items = [{"appId": n["appId"], "time": n["time"], "count": len(n["items"]), "appmsgList": n["items"]}
                 for n in data["news"]]
        return '<script id="json-appmsgList" type="json/text">%s</script>' % dumps(items)
    return "<p>unknown page</p>"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.handle_call()

    def do_POST(self):
        self.handle_call()

    def reply(self, body, content_type, cookie=None):
        data = (body if isinstance(body, str) else dumps(body)).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        if cookie:
            self.send_header("Set-Cookie", "slave_sid=%s; Path=/" % cookie)
        self.end_headers()
        self.wfile.write(data)

    def handle_call(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        p = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        p.update({k: v[0] for k, v in parse_qs(body, keep_blank_values=True).items()})
        cookies = dict(c.strip().split("=", 1) for c in (self.headers.get("Cookie") or "").split(";") if "=" in c)
        name = url.path.rsplit("/", 1)[-1]
        with LOCK:
            if url.path == "/s":
                words = "".join('<div class="result"><h3><em>%s</em></h3></div>' % w
                                for w in STATE["data"]["words"] if w in p.get("wd", ""))
                return self.reply("<html><body>%s</body></html>" % words, "text/html")
            if url.path.startswith("/stub/"):
                if name == "reset":
                    reset()
                elif name == "receive":
                    new_id = max([m["id"] for m in STATE["data"]["messages"]] + [0]) + 1
                    STATE["data"]["messages"].append({"id": new_id, "fakeid": p["fakeid"], "type": 1,
                                                      "content": p["content"], "time": int(time.time())})
                    return self.reply({"id": new_id}, "application/json")
                return self.reply(STATE["sent"], "application/json")
            if name == "login":
                result, sid = login(p)
                return self.reply(result, "application/json", sid)
            live = p.get("token") is not None and STATE["sessions"].get(cookies.get("slave_sid")) == p["token"]
            if self.command == "POST" and name == "getregions" and cookies.get("slave_sid") and not live:
                # A session that has expired gets the login page for the region probe, not JSON.
                return self.reply("<html><body>请重新登录</body></html>", "text/html")
            if self.command == "POST":
                return self.reply(json_call(name, p) if live else error(200003, "invalid token"), "application/json")
            return self.reply("<html><body>%s</body></html>" % (page(name, p) if live else "请重新登录"), "text/html")

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.command, self.path))


if __name__ == "__main__":
    reset()
    https = ThreadingHTTPServer(("127.0.0.1", 443), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(sys.argv[1], sys.argv[2])
    https.socket = context.wrap_socket(https.socket, server_side=True)
    threading.Thread(target=https.serve_forever, daemon=True).start()
    ThreadingHTTPServer(("127.0.0.1", 80), Handler).serve_forever()
