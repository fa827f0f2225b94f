-- Access table read and written by the group-send window (weixin.mdb beside the exe).
CREATE TABLE Usercheck (
    weixinfakeid TEXT(50),
    weixinnickname TEXT(100),
    weixingroup TEXT(20)
);
