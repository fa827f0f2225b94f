using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

/// <summary>
/// weixin's public calls against the stand-in back end, the search page and MariaDB.
/// </summary>
public class WeixinTests
{
    static void Exec(string sql, params object[] values)
    {
        // Each value is bound as @p0, @p1 and so on in order, so the SQL must name its
        // placeholders by position.
        MySqlHelper.ExecuteNonQuery(Stand.MySqlConn, CommandType.Text, sql, values.Select((v, i) => new MySqlParameter("@p" + i, v)).ToArray());
    }

    static DataTable Batch(params string[] fakeids)
    {
        DataTable table = new DataTable();
        table.Columns.Add("Weixin_fakeid");
        table.Columns.Add("Content");
        table.Columns.Add("Id");
        foreach (string fakeid in fakeids)
        {
            table.Rows.Add(fakeid, "周末特价", fakeid);
            // replace into puts any row left from an earlier run back to linked '1' with an empty
            // WeiXin_OtherInfo, so the asserted states come only from the current test.
            Exec("replace into weixin_user (WeiXin_FakeID,Link_Status,WeiXin_OtherInfo) values (@p0,'1','')", fakeid);
        }
        MySqlHelper.Conn = Stand.MySqlConn;
        // The sender fills {0} with each delivered fakeid, which is why a delivered row later
        // reads 'sent'.
        weixin.Update_status = "update weixin_user set WeiXin_OtherInfo='sent' where WeiXin_FakeID='{0}'";
        // Zeroing SqlTime lets each test assert an exact failure count.
        weixin.SqlTime = 0;
        return table;
    }

    static string Users(params string[] fakeids)
    {
        // find_in_set matches against one comma-joined parameter, and ordering by fakeid keeps the
        // joined result stable.
        return Stand.Sql("select WeiXin_FakeID,Link_Status,WeiXin_OtherInfo from weixin_user where find_in_set(WeiXin_FakeID,@p) order by WeiXin_FakeID",
            new MySqlParameter("@p", string.Join(",", fakeids)));
    }

    [Fact]
    public void GetToken_RightPassword_StoresTheSession()
    {
        string token = Stand.Login();
        Assert.NotEqual("", token);
        Assert.Equal(token, weixin.Token);
        Assert.Equal(token, weixin.LoginInfo.Token);
        Assert.Same(weixin.cookieContainer, weixin.LoginInfo.LoginCookie);
        Assert.True(weixin.CheckToken());
        Assert.Equal(token, weixin.GetToken(weixin.LoginUser, weixin.LoginPasswrod));
        Stand.Reset();
        Assert.False(weixin.CheckToken());
    }

    [Fact]
    public void GetToken_WrongPassword_GivesNoToken_UntilTheVerifyCodeIsDemanded()
    {
        Stand.Reset();
        weixin.Login_Error = "";
        // Three wrong passwords leave Login_Error empty. The fourth attempt is refused with the
        // verify-code message, even with the right password.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("", weixin.GetToken("demo_account", "wrong"));
        }
        Assert.Equal("", weixin.Login_Error);
        Assert.Equal("", weixin.GetToken("demo_account", "demo_pass"));
        Assert.Equal("出现验证码了，异常情况！", weixin.Login_Error);
        Stand.Reset();
    }

    [Fact]
    public void CheckCookieTimeout_LogsInAgainOnlyWhenAnOldSessionIsDead()
    {
        string token = Stand.Login();
        Stand.Reset();
        weixin.Check_cookie_timeout();
        Assert.Equal(token, weixin.Token);
        // Ageing CreateDate by ten minutes makes the check probe the session. The session is dead,
        // so a fresh login yields a new token.
        weixin.LoginInfo.CreateDate = DateTime.Now.AddMinutes(-10);
        weixin.Check_cookie_timeout();
        Assert.NotEqual(token, weixin.Token);
        Assert.True(weixin.CheckToken());
        token = weixin.Token;
        // The session is aged again while it is alive, so the check keeps the token.
        weixin.LoginInfo.CreateDate = DateTime.Now.AddMinutes(-10);
        weixin.Check_cookie_timeout();
        Assert.Equal(token, weixin.Token);
    }

    [Fact]
    public void GetMyFakeID_ReadsTheAccountsFakeid()
    {
        Stand.Login();
        Assert.Equal("2000000001", weixin.GetMyFakeID());
        Assert.Equal("2000000001", weixin.Login_fakeID);
        Assert.Equal("2000000001", weixin.LoginInfo.Login_fakeID);
    }

    [Fact]
    public void SendMessage_ReachesAFollower_AndFailsForOneWhoRefuses()
    {
        Stand.Login();
        Assert.True(weixin.SendMessage_ort("3000000001", "早上好"));
        Assert.Contains("3000000001早上好", Stand.Log("Sendok"));
        Assert.False(weixin.SendMessage_ort("3000000002", "早上好"));
        Assert.Contains("touser not accept", weixin.Login_Error);
        Assert.Equal(new[] { "3000000001:早上好" }, Stand.Sent());
    }

    [Fact]
    public void OASendMessage_MarksSentRows_AndUnlinksRefusersAndNonFans()
    {
        Stand.Login();
        weixin.OASendMessage(Batch("3000000001", "3000000002", "3999999999"));
        weixin.Check_cookie_timeout();
        Assert.Equal("3", weixin.strLoingMinutes);
        // The delivered row keeps Link_Status 1 and reads 'sent'. The refuser and the unknown
        // fakeid both become 0 with the same reason, and neither counts in SqlTime.
        Assert.Equal("3000000001,1,sent|3000000002,0,用户设置了拒收或者取消关注|3999999999,0,用户设置了拒收或者取消关注",
            Users("3000000001", "3000000002", "3999999999"));
        Assert.Equal(0, weixin.SqlTime);
        Assert.Equal(new[] { "3000000001:周末特价" }, Stand.Sent());
    }

    [Fact]
    public void OASendMessage_OtherFailures_CountInSqlTime()
    {
        Stand.Login();
        DataTable table = Batch("3000000003");
        // Resetting after Batch leaves the token dead, so the send fails for another reason.
        // SqlTime counts that failure, SendTime becomes 1000, and the row stays untouched.
        Stand.Reset();
        weixin.OASendMessage(table);
        Assert.Equal(1, weixin.SqlTime);
        Assert.Equal(1000, weixin.SendTime);
        Assert.Equal("3000000003,1,", Users("3000000003"));
    }

    [Fact]
    public void GetAllNewMessage_RepliesByKeywordOrDefault_AndRecordsEachNewMessage()
    {
        Stand.Login();
        MySqlHelper.Conn = Stand.MySqlConn;
        weixin.StrReplay = "稍后回复您";
        Exec("delete from weixin_reply_keyword where keyword=@p0", "红烧肉");
        Exec("insert into weixin_reply_keyword (keyword,content,content1) values (@p0,@p1,'')", "红烧肉", "红烧肉做法见今日图文");
        int first = Stand.Receive("3000000001", "红烧");
        int second = Stand.Receive("3000000002", "今天北京天气怎么样");
        int third = Stand.Receive("3000000003", "红烧肉要炖多久呢");
        int fourth = Stand.Receive("3000000001", "请问明天开门吗");
        // Records from first - 2 upward are cleared and LastMessageID is set just below the first
        // new message, so exactly these four are handled.
        Exec("delete from weixin_getmessageinfo where id>=@p0", first - 2);
        weixin.LastMessageID = (first - 1).ToString();
        weixin.Get_AllNewMessage();
        // Messages are handled newest first. The fourth has no keyword and gets StrReplay with the
        // 自动回复： prefix. The third gets the 红烧肉 reply. The second's search words match nothing, so
        // it gets the default with Reply_Status 0, because that follower refuses. The first, 红烧,
        // also gets the 红烧肉 reply.
        Assert.Equal(new[] { "3000000001:自动回复：稍后回复您", "3000000003:红烧肉做法见今日图文", "3000000001:红烧肉做法见今日图文" }, Stand.Sent());
        Assert.Equal(fourth + ",3000000001,,自动回复：稍后回复您,1|" + third + ",3000000003,红烧肉,红烧肉做法见今日图文,1|"
            + second + ",3000000002,天气北京,自动回复：稍后回复您,0|" + first + ",3000000001,红烧,红烧肉做法见今日图文,1",
            Stand.Sql("select id,fakeid,Keyword,Reply_Content,Reply_Status from weixin_getmessageinfo where id>=@p order by id desc", new MySqlParameter("@p", first - 2)));
    }

    [Fact]
    public void GetKeyword_GivesEachHighlightedWordOfTheSearchPage()
    {
        // The highlighted words come back joined with no separator, and a query with no highlights
        // gives the empty string.
        Assert.Equal("天气北京", weixin.Get_Keyword("今天北京天气怎么样"));
        Assert.Equal("", weixin.Get_Keyword("没有的词"));
    }

    [Fact]
    public void MessageCalls_GiveTheStandInsMessagesWithTheirFields()
    {
        Stand.Login();
        List<weixin.MessageInfo> all = weixin.GetMessage(0, 0, 10, 0, false, false);
        // Messages come back newest first.
        Assert.Equal(new long[] { 102, 101 }, all.Select(m => m.Id));
        Assert.Equal("3000000003,老王,你好,1," + weixin.ConvertTime(1764990000), string.Join(",", all[0].FakeId, all[0].NickName, all[0].MeaasgeContent, all[0].ShowType, all[0].CreateDateTime));
        // A first argument of 102 leaves only 101. Skipping one message with a count of one also
        // leaves 101.
        Assert.Equal(new long[] { 101 }, weixin.GetMessage(102, 0, 10, 0, false, false).Select(m => m.Id));
        Assert.Equal(new long[] { 101 }, weixin.GetMessage(0, 1, 1, 0, false, false).Select(m => m.Id));
        Assert.Equal(102, weixin.GetLatestMessage().Id);
        Assert.Equal(new long[] { 101 }, weixin.GetUserMessage("3000000001").Select(m => m.Id));
        // A follower with no messages gives null rather than an empty list.
        Assert.Null(weixin.GetUserMessage("3000000002"));
        Assert.Equal(1, weixin.GetNewMessageCount(101));
        // A record holding only id and type gives null.
        Assert.Null(weixin.CreateMessageInfo("{\"id\":\"1\",\"type\":\"1\"}"));
    }

    [Fact]
    public void MessagePages_GiveTheStandInsMessages_AndStopAtLastId()
    {
        Stand.Login();
        List<weixin.MessageInfo> log = weixin.GetMessaeLog(10, 0);
        Assert.Equal(new long[] { 102, 101 }, log.Select(m => m.Id));
        Assert.Equal("3000000001,小明,红烧肉怎么做," + weixin.ConvertTime(1764900000), string.Join(",", log[1].FakeId, log[1].NickName, log[1].MeaasgeContent, log[1].CreateDateTime));
        // With 101 as the last id, only the newer message comes back.
        Assert.Equal(new long[] { 102 }, weixin.GetNewMessaeLog(10, 0, 101).Select(m => m.Id));
    }

    [Fact]
    public void UserAndGroupCalls_GiveTheStandInsGroupsAndFollowers()
    {
        Stand.Login();
        weixin.GetMyFakeID();
        Assert.Equal(new[] { "0:未分组", "2:星标组" }, weixin.GetGroupList().Select(g => g.GroupId + ":" + g.GroupName));
        Assert.Equal(new[] { "0:未分组", "2:星标组" }, weixin.GetGroupID().Select(g => g.GroupId + ":" + g.GroupName));
        Assert.Equal(new[] { "3000000001:小明:未分组", "3000000002:小红:未分组", "3000000003:老王:星标组" },
            weixin.GetUserList().Select(u => u.FakeId + ":" + u.NickName + ":" + u.GroupName));
        weixin.UserInfo user = weixin.GetUserInfo("3000000003");
        Assert.Equal("王师傅,laowang,家常菜,中国,广东,广州,1,2", string.Join(",", user.ReMarkName, user.Username, user.Signature, user.Country, user.Province, user.City, user.Sex, user.GroupID));
        // An unknown fakeid gives null.
        Assert.Null(weixin.GetUserInfo("3999999999"));
        Assert.Equal(new[] { "3000000001:小明:明:0", "3000000002:小红::0" },
            weixin.GetUserID(10, 0).Select(u => u.FakeId + ":" + u.NickName + ":" + u.ReMarkName + ":" + u.GroupID));
        Stand.Reset();
        // Once Reset ends the session, GetUserList returns null instead of throwing.
        Assert.Null(weixin.GetUserList());
    }

    [Fact]
    public void ConvertTime_GivesUnixSecondsPlusEightHours()
    {
        // 0 maps to 08:00 on the epoch day, and every further second adds one second.
        Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), weixin.ConvertTime(0));
        Assert.Equal(new DateTime(2025, 12, 5, 10, 0, 0), weixin.ConvertTime(1764900000));
    }
}
