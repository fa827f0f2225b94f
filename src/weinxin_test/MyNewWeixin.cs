/*
 * Extends the weixin base class with daily log files, news items read from JSON embedded in the
 * platform's list page, sending one news item to a follower, and storing a follower in the Access
 * table. The web calls pass the base class's Token, so they need a logged-in session first.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;

/// <summary>
/// 微信助手的扩展：日志、图文素材、图文发送、用户存入 Access
/// </summary>
public class MyNewWeixin : weixin
{
    /// <summary>
    /// 写日志到程序目录下的 log\类型yyyyMMdd.log
    /// </summary>
    public static void WriteMyLog(string type, string text)
    {
        string dir = Path.Combine(Application.StartupPath, "log");
        // CreateDirectory does nothing when the folder already exists. Each type gets one file per
        // day, named with the type followed by yyyyMMdd.
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, type + DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + "\r\n");
    }

    /// <summary>
    /// 获取后台图文素材
    /// </summary>
    public static List<UserPic_NewInfo> GetNewsPic()
    {
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/appmsg?begin=0&count=10&t=media/appmsg_list&type=10&action=list&token={0}&lang=zh_CN", Token);
        string html = GetPageHtml(url);
        // Singleline lets .*? span line breaks, and the lazy match stops at the first closing
        // script tag. If the block is absent, the group is empty and DeserializeObject returns
        // null.
        Match m = Regex.Match(html, "<script id=\"json-appmsgList\" type=\"json/text\">(?<key>.*?)</script>", RegexOptions.Singleline);
        return JsonConvert.DeserializeObject<List<UserPic_NewInfo>>(m.Groups["key"].Value);
    }

    /// <summary>
    /// 发送图文消息
    /// </summary>
    /// <param name="fakeid">用户唯一ID</param>
    /// <param name="appMsgId">图文编号</param>
    public static bool SendImageTextMessage_ort(string fakeid, string appMsgId)
    {
        // appMsgId fills both app_id and appmsgid, while imgcode and random are sent empty.
        string postString = string.Format("type=10&app_id={0}&appmsgid={0}&tofakeid={1}&imgcode=&token={2}&lang=zh_CN&random=&t=ajax-response", appMsgId, fakeid, Token);
        return SendSingle(fakeid, appMsgId, postString);
    }

    /// <summary>
    /// 用户存入 Access 表 Usercheck
    /// </summary>
    public static void insertUserinfotoAccess(weixin.UserInfo user)
    {
        string strSql = "insert into Usercheck (weixinfakeid,weixinnickname,weixingroup) values (?,?,?)";
        // Values bind by position to the three ? marks, so the parameter order must follow the
        // column list.
        AccessHelper.ExecuteNonQuery(strSql, AccessHelper._sConnString,
            new OleDbParameter("@weixinfakeid", user.FakeId),
            new OleDbParameter("@weixinnickname", user.NickName),
            new OleDbParameter("@weixingroup", user.GroupID.ToString()));
    }
}
