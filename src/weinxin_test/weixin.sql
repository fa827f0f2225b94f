-- MySQL tables that weixin.cs reads and writes.
CREATE TABLE IF NOT EXISTS weixin_user (
    WeiXin_FakeID VARCHAR(64) NOT NULL PRIMARY KEY,
    Link_Status VARCHAR(8),
    WeiXin_OtherInfo VARCHAR(255)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS weixin_reply_keyword (
    keyword VARCHAR(255) NOT NULL,
    content TEXT,
    content1 TEXT
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS weixin_getmessageinfo (
    id BIGINT NOT NULL PRIMARY KEY,
    fakeid BIGINT,
    NickName VARCHAR(255),
    MessageContent TEXT,
    ShowType INT,
    CreateDateTime VARCHAR(32),
    Keyword TEXT,
    Reply_Content TEXT,
    Reply_Status CHAR(1)
) DEFAULT CHARSET = utf8mb4;
