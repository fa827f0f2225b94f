/*
 * Drives a WeChat public-platform account through its web back end. It logs in by posting
 * credentials, keeps the session cookie and token in static state, and then uses that session to
 * scrape messages, contacts and groups or to post replies. Requests after login reuse the shared
 * cookieContainer and mostly carry Token, so GetToken or a still-valid session must come first,
 * and GetMyFakeID must run before group lookups that read Login_fakeID. Sends go through
 * SendSingle, which writes its outcome to Login_Error; OASendMessage and Get_AllNewMessage read
 * that outcome and record results in MySQL. JSON endpoints are read with GetJsonData, and HTML
 * pages with GetPageHtml plus a regex that cuts out the embedded JSON.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using MySqlParameter = MySql.Data.MySqlClient.MySqlParameter;

/// <summary>
/// 微信助手 类
/// </summary>
public abstract class weixin
{
    #region Public Fields
    public static string VerifyCodeUrl = "http://mp.weixin.qq.com/cgi-bin/verifycode?username={0}&r={1}";
    /// <summary>
    /// Session token taken from the login reply by GetToken, then put into most request URLs,
    /// Referers and form bodies; empty until a login succeeds.
    /// </summary>
    public static string Token = string.Empty;
    /// <summary>
    /// When non-empty, GetToken sends this text as the imgcode field of the next login post; it is
    /// not cleared afterwards.
    /// </summary>
    public static string verifyCode_input = string.Empty;
    /// <summary>
    /// Cookie jar shared by every request after login; GetToken replaces it only when a token was
    /// extracted, so it stays null until then.
    /// </summary>
    public static CookieContainer cookieContainer;
    /// <summary>
    /// Parsed with Convert.ToInt32 in Check_cookie_timeout, so it must hold integer text; "3" gives
    /// a three-minute window.
    /// </summary>
    public static string strLoingMinutes = "3";//cookie的有效期
    /// <summary>
    /// Status text of the last operation. SendSingle puts the raw server reply here on a failed
    /// send, and OASendMessage then searches it to decide how to handle the failed row.
    /// </summary>
    public static string Login_Error = "";
    /// <summary>
    /// ErrMsg of the most recent login reply, kept for display.
    /// </summary>
    public static string Login_info = "";
    public static int R_Start = 0;

    public static long FakeId_public;
    public static long FakeId_New_Send;
    /// <summary>
    /// Credentials that SendSingle and Check_cookie_timeout reuse to log in again when the session
    /// probe fails; the password is kept in plain text and hashed only inside GetToken.
    /// </summary>
    public static string LoginUser;
    public static string LoginPasswrod;
    /// <summary>
    /// The account's own fakeid, filled by GetMyFakeID; GetUserGroupJsonData reads it, so the group
    /// list is empty until it is set.
    /// </summary>
    public static string Login_fakeID;
    /// <summary>
    /// Counts failed sends in OASendMessage that were not classed as refusals or unfollows.
    /// </summary>
    public static int SqlTime;
    /// <summary>
    /// Pause in milliseconds that is slept after each auto-reply and after each batch. It grows by
    /// 1000 per unclassified failed send and by 2000 per unparseable send reply, and SendSingle
    /// restarts the application once it passes 30000.
    /// </summary>
    public static int SendTime;
    /// <summary>
    /// Composite format string for the SQL run after a successful batch send; {0} receives the
    /// row's Id column.
    /// </summary>
    public static string Update_status;
    /// <summary>
    /// Integer text of the last handled message id; Get_AllNewMessage parses it with int.Parse and
    /// fetches only messages above it. It is not advanced there.
    /// </summary>
    public static string LastMessageID;
    /// <summary>
    /// Fallback reply text, sent after a fixed prefix when no keyword row matches.
    /// </summary>
    public static string StrReplay;

    public static List<UserGroupInfo> groups = null;//分组列表
    #endregion

    //获取微信后台Token
    public static string GetToken(string userName, string password)
    {

        // A still-valid session short-circuits the whole login: the cached Token is returned and
        // no request is made.
        bool mytoken = CheckToken();
        if (!mytoken)
        {
            //密码编码
            password = MD5Encrypt(password);
            string verifyCode =  string.Empty;
            // A pending captcha answer is sent with this attempt; with none, imgcode goes out
            // empty.
            if (verifyCode_input != string.Empty)
            {
                verifyCode = verifyCode_input;
            }

            //要返回的Token
            string strToken = string.Empty;
            try
            {
                // 采用POST数据方式登录
                string loginUrl = @"https://mp.weixin.qq.com/cgi-bin/login?lang=zh_CN";
                // A fresh cookie jar is used for the attempt and becomes the shared one only once
                // a token is parsed, so a failed login leaves the previous session state
                // untouched.
                CookieContainer cook = new CookieContainer();
                HttpWebRequest loginRequest = (HttpWebRequest)WebRequest.Create(loginUrl);
                loginRequest.CookieContainer = cook;
                loginRequest.Method = "POST";
                loginRequest.Accept = "*/*";
                loginRequest.AllowAutoRedirect = true;
                loginRequest.KeepAlive = true;
                loginRequest.Headers.Add("x-requested-with:XMLHttpRequest");
                loginRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
                loginRequest.Referer = @"https://mp.weixin.qq.com/";
                loginRequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E)";
                loginRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                string postString = string.Format("username={0}&pwd={1}&imgcode={2}&f=json", userName, password, verifyCode);  //直接采用字符串格式发送

                byte[] sendData = Encoding.UTF8.GetBytes(postString);
                loginRequest.ContentLength = sendData.Length;
                using (Stream newStream = loginRequest.GetRequestStream())
                {
                    newStream.Write(sendData, 0, sendData.Length);
                    newStream.Close();
                }
                HttpWebResponse loginResponse = (HttpWebResponse)loginRequest.GetResponse();
                var loginResponseStr = new StreamReader(loginResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
                loginResponse.Close();

                  // Json.NET matches the reply's field names to LoginResult's properties without
                  // regard to case.
                  weixin.LoginResult login  = JsonConvert.DeserializeObject<weixin.LoginResult>(loginResponseStr);
                Login_info = login.ErrMsg.ToString();
                // ErrCode -6 ends the attempt with an empty token and no state change; the caller
                // must set verifyCode_input and call again.
                if (login.ErrCode == -6)
                {                  
                     Login_Error = "出现验证码了，异常情况！";
                     MyNewWeixin.WriteMyLog("LogError", Login_Error);
                      return strToken;
                }
                // The token is the value after '=' in the third '&'-separated piece of ErrMsg. For
                // example "a&b&token=XYZ" splits into ["a","b","token=XYZ"], and then "token=XYZ"
                // splits to give "XYZ". With fewer pieces the method returns empty.
                string str1 = login.ErrMsg;
                char[] delimeters = { '&' };
              string[] arr =  str1.Split(delimeters);
              if (arr.Length >= 3)
              {
                  string str2 = arr[2];
                  delimeters = new char[] { '=' };
                  string[] arr2 = str2.Split(delimeters);
                  if (arr2.Length >= 2)
                  {
                      strToken = arr2[1];
                      // Shared cookie jar, LoginInfo and Token are updated together; CreateDate
                      // starts the window that Check_cookie_timeout measures.
                      cookieContainer = cook;

                      LoginInfo.LoginCookie = cook;
                      LoginInfo.Token = strToken;
                      LoginInfo.CreateDate = DateTime.Now;
                      Token = strToken;
                  }
              }
         }
            catch (Exception ex1)
            {
                // Network errors, a non-JSON reply or a null ErrMsg all land here; the token stays
                // empty.
                Login_Error = "模拟登录异常，请稍后重试！" + ex1.ToString();
                MyNewWeixin.WriteMyLog("LogError", Login_Error);
            }
            // Empty means failure. SendSingle and Check_cookie_timeout ignore this return value
            // and rely on the static Token set above.
            return strToken;
        }
        else
        {
            return Token;
        }


        
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="fakeid">用户唯一ID</param>
    /// <param name="content">发送的文字内容</param>
    public static bool SendMessage_ort(string fakeid, string content)
    {
        // The form is built here and the request is made by SendSingle. Content and fakeid are
        // inserted as given, and the token comes from the static Token.
        string postString = string.Format("type=1&content={0}&tofakeid={1}&imgcode=&token={2}&lang=zh_CN&random=&t=ajax-response", content, fakeid, Token);
        return SendSingle(fakeid, content, postString);
    }

    /// <summary>
    /// 向一个用户发送消息请求，SendMessage_ort 和图文发送共用
    /// </summary>
    /// <param name="fakeid">用户唯一ID</param>
    /// <param name="content">写入日志的内容</param>
    /// <param name="postString">发送的表单</param>
    protected static bool SendSingle(string fakeid, string content, string postString)
    {
        // Each send first waits 1000–4999 ms. OASendMessage also sleeps random1() before calling,
        // so a batch row waits two such pauses, 2000–9998 ms in total.
        System.Threading.Thread.Sleep(random1());
        bool ret = false;
        string url = "https://mp.weixin.qq.com/cgi-bin/singlesend";
        HttpWebRequest sendRequest = (HttpWebRequest)WebRequest.Create(url);
        // Uses the shared session from GetToken; without a login this jar is null and the post
        // carries no session cookies.
        sendRequest.CookieContainer = cookieContainer;
        sendRequest.Referer = string.Format(" https://mp.weixin.qq.com/cgi-bin/singlesendpage?t=message/send&action=index&tofakeid={0}&token={1}&lang=zh_CN", fakeid, Token);
        sendRequest.Method = "POST";
        sendRequest.UserAgent = @"Mozilla/5.0 (Windows NT 5.1; rv:2.0.1) Gecko/20100101 Firefox/4.0.1";
        sendRequest.ContentType = "application/x-www-form-urlencoded";

        byte[] sendData = Encoding.UTF8.GetBytes(postString);
        sendRequest.ContentLength = sendData.Length;

        Stream newStream = sendRequest.GetRequestStream();
        newStream.Write(sendData, 0, sendData.Length);

        newStream.Close();

        // Only parsing is inside the try below. A network or HTTP error thrown here leaves this
        // method, and in OASendMessage it ends the rest of the batch through that method's catch.
        HttpWebResponse sendResponse = (HttpWebResponse)sendRequest.GetResponse();

        var sendResponseStr = new StreamReader(sendResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
        sendResponse.Close();
        try
        {
            JObject json = JObject.Parse(sendResponseStr);
            // Success is detected by the JSON string "ok" appearing at index 2 or later in the
            // re-serialized JSON. It is not read from a specific field.
            if (json.ToString().IndexOf("\"ok\"")>1)
            {
                ret = true;
                Login_Error = "信息发送成功! 用户和内容：" + fakeid + content + "\r\n" + "最近发送时间：" + DateTime.Now.ToString();
                MyNewWeixin.WriteMyLog("Sendok", fakeid + content);
            }
            else
            {
                // The raw reply is kept so that OASendMessage can look for refusal phrases in it.
                Login_Error =  sendResponseStr; 
                MyNewWeixin.WriteMyLog("SendError", fakeid + Login_Error);
            }
        }
        catch
        {
            // Reached when the reply is not JSON, for example an HTML page after the session
            // ended.
            Login_Error = "发送信息异常" + sendResponseStr;
            MyNewWeixin.WriteMyLog("SendError", Login_Error);
            // SendTime is the same delay that OASendMessage and Get_AllNewMessage sleep for, so
            // each bad reply lengthens later pauses by two seconds.
            SendTime += 2000;
            // The session is probed and, if it is dead, rebuilt with the stored credentials before
            // the next send; this send is not retried.
            bool mytoken = CheckToken();
            if (!mytoken)
            {
                GetToken(LoginUser, LoginPasswrod);
            }
            // Starting from 0, fifteen bad replies bring SendTime to exactly 30000, which does not
            // pass the test; the sixteenth makes 32000 and restarts the application, unless other
            // failures have already raised it.
            if (SendTime > 30000)
            {
                // Application.Restart closes the WinForms application and starts a new instance,
                // which discards all static state, including the session.
                Application.Restart();
            }
        }

        return ret;
    }


    #region 老版本不能用了

    public static void SendMessage(string fakeid, string content)
    {
        // Older send form, posted with ajax=1. The reply is parsed only to be discarded, so the
        // caller gets no result and nothing is logged.
        string url = "https://mp.weixin.qq.com/cgi-bin/singlesend?t=ajax-response&lang=zh_CN";
        HttpWebRequest sendRequest = (HttpWebRequest)WebRequest.Create(url);
        sendRequest.CookieContainer = cookieContainer;
        sendRequest.Referer = string.Format(@"https://mp.weixin.qq.com/cgi-bin/singlemsgpage?token={0}&fromfakeid={1}&msgid=&source=&count=20&t=wxm-singlechat&lang=zh_CN", Token, fakeid);
        sendRequest.Method = "POST";
        sendRequest.UserAgent = @"Mozilla/5.0 (Windows NT 5.1; rv:2.0.1) Gecko/20100101 Firefox/4.0.1";
        sendRequest.ContentType = "application/x-www-form-urlencoded";

        string postString = string.Format("type=1&content={0}&tofakeid={1}&token={2}&ajax=1", content, fakeid, Token);
        byte[] sendData = Encoding.UTF8.GetBytes(postString);
        sendRequest.ContentLength = sendData.Length;

        Stream newStream = sendRequest.GetRequestStream();
        newStream.Write(sendData, 0, sendData.Length);

        newStream.Close();

        HttpWebResponse sendResponse = (HttpWebResponse)sendRequest.GetResponse();

        var sendResponseStr = new StreamReader(sendResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
        sendResponse.Close();
        try
        {
            JObject json = JObject.Parse(sendResponseStr);
        }
        catch
        {
        }
    }
    #endregion
    /// <summary>
    /// 获取1000到5000之间的随机数
    /// </summary>
    public static int random1()
    {
        //创建一个随机数对象
        Random rd = new Random();

        //生成一个1000到4999之间的随机数
        int num = rd.Next(1000, 5000);

        // Next's upper bound is exclusive, so the result lies from 1000 to 4999 inclusive.
        return num;
    }
    /// <summary>
    /// 公众平台执行发送函数
    /// </summary>
    /// <param name="sendtable">批量发送消息的表</param>

    public static void OASendMessage(DataTable sendtable)
    {
        // An exception from any row stops the remaining rows, and its text goes to Login_Error;
        // rows already marked in the database stay marked.
        try
        {
            // The table must have Weixin_fakeid, Content and Id columns, read by name in each row.
            int count = sendtable.Rows.Count;//判断发送的数量
            string strSQL1;
            for (int i = 0; i < count; i++)
            {
                // Keeps the window responsive, since the loop and its sleeps run on the calling
                // thread.
                Application.DoEvents();
                System.Threading.Thread.Sleep(random1());
                bool _ret = weixin.SendMessage_ort(sendtable.Rows[i]["Weixin_fakeid"].ToString(), sendtable.Rows[i]["Content"].ToString());
                //发送成功修改状态
                if (_ret)
                {
                    // For example, with Update_status "X {0}" and a row Id of 7, the SQL run is "X
                    // 7".
                    strSQL1 = string.Format(Update_status, sendtable.Rows[i]["Id"]);
                    MySqlHelper.ExecuteNonQuery(MySqlHelper.Conn, CommandType.Text, strSQL1);
                }
                else //发送不成功处理
                {
                    // The classification reads Login_Error as SendSingle left it. IndexOf > 0
                    // counts a phrase only when it appears after the first character; a reply that
                    // starts with the phrase falls to the else branch.
                    if (Login_Error.IndexOf("touser not accept")>0 || Login_Error.IndexOf("not fan") > 0)
                    {
                        //如果有拒收或者没有关注的，需要发送给Login_Error
                        string strSQL = "update weixin_user set Link_Status='0' ,WeiXin_OtherInfo='用户设置了拒收或者取消关注'  where WeiXin_FakeID=@fakeid";
                        // The refusing user is marked through a parameterised update keyed by the
                        // same fakeid; the send row itself is not updated.
                        MySqlHelper.ExecuteNonQuery(MySqlHelper.Conn, CommandType.Text, strSQL, new MySqlParameter[] { new MySqlParameter("@fakeid", sendtable.Rows[i]["Weixin_fakeid"].ToString()) });
                      
                    }
                    else
                    { 
                        // Other failures only raise the counters; the row stays unsent, and the
                        // longer SendTime is slept once after the loop.
                        SqlTime++;
                        SendTime += 1000;
                    }                 
                }              
            }
            // Resetting CreateDate pushes the next session probe in Check_cookie_timeout a full
            // strLoingMinutes window past the end of the batch.
            weixin.LoginInfo.CreateDate = DateTime.Now;
            System.Threading.Thread.Sleep(SendTime);
        }
        catch (Exception ex)
        {
            Login_Error = ex.ToString();
        }
    }
    /// <summary>
    /// 获取消息 结果集
    /// </summary>
    /// <param name="lastId">最后一条消息Id</param>
    /// <param name="offset">偏移量</param>
    /// <param name="pageSize">行数</param>
    /// <param name="dayCatalog"></param>
    /// <param name="enableDayCatalog"></param>
    /// <param name="isMarked"></param>
    /// <returns>消息结果集</returns>
    public static List<MessageInfo> GetMessage(long lastId, int offset, int pageSize, int dayCatalog, bool enableDayCatalog, bool isMarked)
    {
        List<MessageInfo> messageList = new List<MessageInfo>();
        // Any failure, network or parsing, returns null; a reply with no messages gives an empty
        // list, so callers can tell the two apart.
        try
        {
            // The booleans become 1 or 0. The server reads its session from the shared cookies,
            // since the URL carries no token; GetJsonData adds the token to the form body.
            string url = string.Format("https://mp.weixin.qq.com/cgi-bin/getmessage?t=ajax-message&lang=zh_CN&count={0}&timeline={1}&day={2}&star={3}&cgi=getmessage&offset={4}&frommsgid={5}",
                                       pageSize, enableDayCatalog ? 1 : 0, dayCatalog, isMarked ? 1 : 0, offset, lastId);
            string refererUrl = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=wxm-message&lang=zh_CN&count=50&token=" + weixin.Token;
            string jsonData = GetJsonData(url, refererUrl);
            JArray jArray = JArray.Parse(jsonData);
            if (jArray != null && jArray.Count > 0)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    // Entries missing any field that CreateMessageInfo reads strictly come back
                    // null and are dropped.
                    MessageInfo messageInfo = CreateMessageInfo(jArray[i]);
                    if (messageInfo != null)
                    { messageList.Add(messageInfo); }
                }
            }
        }
        catch
        { return null; }
        return messageList;
    }

    #region 根据最新消息ID获取这个ID后的结果集 注意500分页
    /// <summary>
    /// 根据最新消息ID获取这个ID后的结果集 注意500分页
    /// </summary>
    /// <param name="count1">行数</param>
    /// <param name="day1">消息条件类型</param>
    /// <param name="lastid">最新消息ID</param>
    /// <returns>返回组成的对象结果集内容</returns>
    public static List<MessageInfo> GetNewMessaeLog(int count1, int day1, int lastid)
    {
        // The message list is scraped from the HTML page, which embeds the messages as JSON.
        string url = string.Format("https://mp.weixin.qq.com/cgi-bin/message?t=message/list&count={0}&day={1}&token={2}&lang=zh_CN", count1, day1, Token);
        string html = GetPageHtml(url);
        // The matched text starts with {"msg_item": — 12 characters — so Substring(12) leaves only
        // the bracketed array. The lazy pattern ends the array at the first ']'.
        string match = "\\{\"msg_item\":(\\[.*?\\])";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string jsonData = m.ToString();
        jsonData = jsonData.Substring(12);
        List<MessageInfo> messageList = new List<MessageInfo>();
        JArray jArray = JArray.Parse(jsonData);
        if (jArray != null && jArray.Count > 0)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                // The walk stops at the first entry whose id is not above lastid, so only entries
                // listed before it are returned. With ids 9, 8, 5, 4 and lastid 5, the result
                // holds 9 and 8.
                if (Convert.ToInt32(jArray[i]["id"]) <= lastid)
                {
                    return messageList;
                }
                else
                {
                    // Only these fields are filled; FileId, ShowType and the others keep their
                    // defaults, so CreateMessageParameters stores ShowType 0 for these messages.
                    // The source field is read from the key "soure".
                    messageList.Add(new MessageInfo()
                    {
                        Id = Convert.ToInt32(jArray[i]["id"]),
                        MessageType = Convert.ToInt16(jArray[i]["type"]),
                        FakeId = Convert.ToInt64(jArray[i]["fakeid"]),
                        NickName = Convert.ToString(jArray[i]["nick_name"]),
                        CreateDateTime = ConvertTime(Convert.ToInt64(jArray[i]["date_time"])),
                        MeaasgeContent = Convert.ToString(jArray[i]["content"]),
                        Source = Convert.ToString(jArray[i]["soure"]),
                        Status = Convert.ToInt32(jArray[i]["msg_status"]),
                        HasReply = Convert.ToBoolean(jArray[i]["has_reply"])
                    });
                }
            }
        }
        return messageList;
    }


    #endregion



    #region 获取最新消息
    /// <summary>
    /// 获取最新消息
    /// </summary>
    /// <returns>消息对象</returns>
    public static MessageInfo GetLatestMessage()
    {
        // count=1 at offset 0 asks for a single newest message.
        string url = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=ajax-message&lang=zh_CN&count=1&timeline=0&day=0&star=0&cgi=getmessage&offset=0";
        string refererUrl = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=wxm-message&lang=zh_CN&count=50&token=" + Token;
        string jsonData = GetJsonData(url, refererUrl);
        // No try here: a network error or a non-array reply throws to the caller, while an empty
        // array gives null.
        JArray jArray = JArray.Parse(jsonData);
        if (jArray != null && jArray.Count > 0)
        { return CreateMessageInfo(jArray[0]); } else { return null; }
    }

    #endregion

    #region 消息用户聊天内容
    /// <summary>
    /// 消息用户聊天内容
    /// </summary>
    /// <param name="fakeid">用户ID</param>
    /// <returns>聊天记录</returns>
    public static List<MessageInfo> GetUserMessage(string fakeid)
    {
        List<MessageInfo> messageList = new List<MessageInfo>();
        // lastmsgid=-1 and createtime=0 ask for the conversation from its start rather than after
        // a known message.
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/singlemsgpage?t=ajax-single-getnewmsg&fromfakeid={0}&opcode=1&lastmsgid=-1&createtime=0", fakeid);
        string refererUrl = string.Format(@"https://mp.weixin.qq.com/cgi-bin/singlemsgpage?token={0}&fromfakeid={1}&msgid=&source=&count=20&t=wxm-singlechat&lang=zh_CN",weixin.Token, fakeid);
        string jsonData = GetJsonData(url, refererUrl);
        JArray jArray = JArray.Parse(jsonData);
        if (jArray != null && jArray.Count > 0)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                MessageInfo messageInfo = CreateMessageInfo(jArray[i]);
                if (messageInfo != null)
                { messageList.Add(messageInfo); }
            }
            // An empty reply gives null rather than an empty list, unlike GetMessage.
            return messageList;
        }
        else return null;
    }
    #endregion

    #region 获取MSGID后的新消息数量
    /// <summary>
    /// 获取MSGID后的新消息数量
    /// </summary>
    /// <param name="messageId">消息Id</param>
    /// <returns>返回消息数量</returns>
    public static int GetNewMessageCount(long messageId)
    {
        string url = @"https://mp.weixin.qq.com/cgi-bin/getnewmsgnum?t=ajax-getmsgnum&lastmsgid=" + messageId;
        string refererUrl = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=wxm-message&lang=zh_CN&count=50&token=" + Token;
        string jsonData = GetJsonData(url, refererUrl);
        JToken jt = JToken.Parse(jsonData);
        // A reply without newTotalMsgCount converts to 0, as Convert.ToInt32 does for a null
        // object.
        return Convert.ToInt32(jt["newTotalMsgCount"]);
    }

    #endregion

    #region 获取最新消息数量 验证用过的
    /// <summary>
    /// 获取最新消息并自动回复
    /// </summary>
    public static void Get_AllNewMessage()
    {
        // An exception from any message stops the rest of the loop; replies already sent and rows
        // already inserted remain.
        try
        {
            DataTable dtKeyreply = new DataTable();

            // Up to 50 of the newest listed messages above LastMessageID are fetched; a
            // LastMessageID that is not integer text throws at once.
            List<MessageInfo> messageList = weixin.GetNewMessaeLog(50, 0, int.Parse(LastMessageID));
            foreach (MessageInfo message in messageList)           
            {
                Application.DoEvents();
                string text = message.MeaasgeContent;
                string str = "";
                string strReplay = "";
                bool bl_reply = false;
                Application.DoEvents();
                // Texts of four characters or fewer are used whole as the keyword, so "hi" is
                // looked up as "hi". Longer texts go through a web search in Get_Keyword, which
                // may return empty.
                if (text.Length <= 4)
                {
                    str = text;
                }
                else
                {
                    str = weixin.Get_Keyword(text);
                }
                System.Threading.Thread.Sleep(weixin.random1());
                string sql = "select content,content1 from  weixin_reply_keyword  where  keyword like @keyword";
                // The keyword is matched with LIKE '%str%', and only the first returned row's
                // content is used. An empty str, with no keyword found, gets the default reply.
                dtKeyreply = MySqlHelper.GetDataSet(MySqlHelper.Conn, CommandType.Text, sql, new MySqlParameter[] { new MySqlParameter("@keyword", "%" + str + "%") }).Tables[0];
                // Column 0 is content; content1 is selected but not used. With several matching
                // rows, the order is whatever the database returns.
                if (str.Length > 0 && dtKeyreply.Rows.Count > 0)
                {
                    strReplay = dtKeyreply.Rows[0][0].ToString();

                }
                else
                    strReplay = "自动回复：" + StrReplay;

                // The reply goes back to the sender's FakeId through the same send path as batch
                // messages, including its random pause and failure handling.
                bl_reply = weixin.SendMessage_ort(message.FakeId.ToString(), strReplay);
                // This adds SendTime on top of SendSingle's random pause, so the gap grows as
                // failures accumulate.
                System.Threading.Thread.Sleep(weixin.SendTime);
                //发送成功修改状态
                if (bl_reply)
                {
                    // Both branches insert the same row and differ only in Reply_Status: '1' when
                    // the send succeeded, '0' when it did not.
                    string strSQL = @"insert weixin_getmessageinfo  (id,fakeid,NickName,MessageContent,ShowType,CreateDateTime,Keyword,Reply_Content,Reply_Status) value (@id,@fakeid,@nickname,@content,@showtype,@createtime,@keyword,@reply,'1')";
                    MySqlHelper.ExecuteNonQuery(MySqlHelper.Conn, CommandType.Text, strSQL, CreateMessageParameters(message, str, strReplay));
                    Application.DoEvents();
                }
                else //发送不成功处理
                {
                    string strSQL = @"insert weixin_getmessageinfo  (id,fakeid,NickName,MessageContent,ShowType,CreateDateTime,Keyword,Reply_Content,Reply_Status) value (@id,@fakeid,@nickname,@content,@showtype,@createtime,@keyword,@reply,'0')";
                    MySqlHelper.ExecuteNonQuery(MySqlHelper.Conn, CommandType.Text, strSQL, CreateMessageParameters(message, str, strReplay));
                    Application.DoEvents();
                }

            }
        }
        catch (Exception ex)
        {
            weixin.Login_Error = "获取最新消息错误，系统稍后会再试！" + ex.ToString();
        }


    }

    /// <summary>
    /// 生成消息记录的SQL参数
    /// </summary>
    private static MySqlParameter[] CreateMessageParameters(MessageInfo message, string keyword, string reply)
    {
        // Names match the placeholders in the insert statements above. CreateDateTime is written
        // as text in the current culture's format.
        return new MySqlParameter[]
        {
            new MySqlParameter("@id", message.Id),
            new MySqlParameter("@fakeid", message.FakeId),
            new MySqlParameter("@nickname", message.NickName),
            new MySqlParameter("@content", message.MeaasgeContent),
            new MySqlParameter("@showtype", message.ShowType),
            new MySqlParameter("@createtime", message.CreateDateTime.ToString()),
            new MySqlParameter("@keyword", keyword),
            new MySqlParameter("@reply", reply)
        };
    }
    #endregion
    #region 获取所有客户openID

    /// <summary>
    /// 获取所有用户的信息
    /// </summary>
    /// <returns>用户的集合</returns>
    public static List<UserInfo> GetUserList()
    {
      // Two-level fetch: groups first, then each group's members, one request per user inside
      // GetUserListByGroupId.
      List<UserGroupInfo> groupList = GetGroupList();
        if (groupList == null || groupList.Count <= 0)
        { return null; }
        else
        {
          List<UserInfo> userList = new List<UserInfo>();
          List<UserInfo> list;
          foreach (UserGroupInfo group in groupList)
            {
              list = GetUserListByGroupId(group.GroupId);
                // A group whose page fails or has no friend list is skipped rather than failing
                // the whole list.
                if (list != null) { userList.AddRange(list); }
            }
            return userList;
        }
    }

    /// <summary>
    /// 根据GroupId获取某个分组下所有的用户列表
    /// </summary>
    /// <param name="groupId">分组Id</param>
    /// <returns>用户的集合</returns>
   public static List<UserInfo> GetUserListByGroupId(int groupId)
    {
        // The very large pagesize requests the whole group on page 0.
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/contactmanagepage?token={0}&t=wxm-friend&lang=zh_CN&pagesize=100000000&pageidx=0&type=0&groupid={1}", Token, groupId);
        string html = GetPageHtml(url);
        // The friend list sits as JSON inside a script tag; an absent tag, or a failed page that
        // GetPageHtml returns empty, gives null.
        string match = "<script id=\"json-friendList\" type=\"json/text\">(?<key>.*?)</script>";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string jsonData = m.Groups["key"].Value;
        if (string.IsNullOrEmpty(jsonData))
            return null;
        List<UserInfo> userList = new List<UserInfo>();
        try
        {
            JArray jArray = JArray.Parse(jsonData);
            if (jArray != null && jArray.Count > 0)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    // An entry without fakeId throws, and the catch discards the whole group's
                    // list; an empty value only skips the entry.
                    string FakeId = jArray[i]["fakeId"].ToString();
                    if (string.IsNullOrEmpty(FakeId))
                    {
                        continue;
                    }
                    else
                    {
                        // Each member costs one further request, and members whose details fail
                        // are left out.
                        UserInfo userInfo = GetUserInfo(FakeId);
                        if (userInfo != null)
                        {
                            userList.Add(userInfo);
                        }
                    }
                }
            }
        }
        catch { return null; }
        return userList;
    }

    #endregion


    /// <summary>
    /// 根据对象的FakeID获取对象的所有信息
    /// </summary>
    /// <param name="fakeId">用户</param>
    /// <returns>用户对象</returns>
    public static UserInfo GetUserInfo(string fakeId)
    {
        // Details come from the contact-info endpoint; an empty reply gives null.
        string jsonData = GetUserJsonData(fakeId);
        if (string.IsNullOrEmpty(jsonData))
        { return null; }
        else
        {
            try
            {
                JObject jObject =  JObject.Parse(jsonData);
                // Sex and GroupID are converted through ToString, so if either is missing an
                // exception is thrown and the catch returns null for the whole user; the string
                // fields tolerate being missing.
                UserInfo userInfo = new UserInfo()
                {
                    FakeId = Convert.ToString(jObject["FakeId"]),
                    NickName = Convert.ToString(jObject["NickName"]),
                    ReMarkName = Convert.ToString(jObject["ReMarkName"]),
                    Username = Convert.ToString(jObject["Username"]),
                    Signature = Convert.ToString(jObject["Signature"]),
                    Country = Convert.ToString(jObject["Country"]),
                    Province = Convert.ToString(jObject["Province"]),
                    City = Convert.ToString(jObject["City"]),
                    Sex = Convert.ToInt32(jObject["Sex"].ToString()),
                    GroupID = Convert.ToInt32(jObject["GroupID"].ToString()),
                    UserImage=@"https://mp.weixin.qq.com/cgi-bin/getheadimg?token=" + Token + "&fakeid=" + fakeId
                };
                JArray groupArr = jObject["Groups"] as JArray;
                if (groupArr != null && groupArr.Count > 0)
                {
                    // First throws when no group has a matching GroupId, and the catch then
                    // returns null for the whole user, not a user without a group name.
                    var jUserGroup = groupArr.First(a => a["GroupId"].ToString() == jObject["GroupID"].ToString());

                    if (jUserGroup != null)
                    {
                        userInfo.GroupName = Convert.ToString(jUserGroup["GroupName"]);
                    }
                }
                return userInfo;
            }
            catch
            { return null; }
        }
    }

    /// <summary>
    /// 获取所有分组信息
    /// </summary>
    /// <returns>分组集合</returns>
    public static List<UserGroupInfo> GetGroupList()
    {
        // The groups come from the account's own contact record, so Login_fakeID must already be
        // set by GetMyFakeID.
        string jsonData = GetUserGroupJsonData();
        if (string.IsNullOrEmpty(jsonData))
        { return null; }
        else
        {
            List<UserGroupInfo> groupList = new List<UserGroupInfo>();
            try
            {
                // A missing or non-numeric GroupId throws, and the catch turns the whole result
                // into null.
                JArray jArray = JArray.Parse(jsonData);
                if (jArray != null && jArray.Count > 0)
                {
                    for (int i = 0; i < jArray.Count; i++)
                    {
                        groupList.Add(new UserGroupInfo()
                        {
                            GroupId = Convert.ToInt32(jArray[i]["GroupId"].ToString()),
                            GroupName = Convert.ToString(jArray[i]["GroupName"])
                        });
                    }
                }
            }
            catch { return null; }
            return groupList;
        }
    }

    /// <summary>
    /// 检查当前Token是否有效
    /// </summary>
    /// <returns>有效返回true</returns>
    public static bool CheckToken()
    {
        // A fixed region lookup serves only as a cheap authenticated probe. GetJsonData is outside
        // the try, so a network error throws to the caller instead of returning false.
        string url = @"https://mp.weixin.qq.com/cgi-bin/getregions?id=10185&t=ajax-getregions&lang=zh_CN";
        string refererUrl = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=wxm-message&lang=zh_CN&count=50&token=" + Token;
        string jsonData = GetJsonData(url, refererUrl);
        // The session counts as valid only when the response JSON has a "num" field. A non-JSON
        // reply, such as a login page, counts as invalid.
        try
        {
            JToken jt = JToken.Parse(jsonData);
            return jt["num"] != null;
        }
        catch
        { return false; }
    }

    /// <summary>
    /// 根据消息内容创建消息对象
    /// </summary>
    /// <param name="jsonData">消息的Json内容</param>
    /// <returns>消息对象</returns>
    public static MessageInfo CreateMessageInfo(string jsonData)
    {
        try
        {
            // Text that is not a JSON object returns null rather than throwing.
            JObject jObject = JObject.Parse(jsonData);
            return CreateMessageInfo(jObject);
        }
        catch
        { return null; }
    }

    /// <summary>
    /// 根据Json对象创建消息对象
    /// </summary>
    /// <param name="json">消息的Json内容</param>
    /// <returns>消息对象</returns>
    public static MessageInfo CreateMessageInfo(JToken json)
    {
        try
        {
            // Fields converted through ToString are required: any missing one throws and the catch
            // returns null. Fields read with Convert.ToString become empty when missing.
            return new MessageInfo()
            {
                Id = Convert.ToInt64(json["id"].ToString()),
                MessageType = Convert.ToInt32(json["type"].ToString()),
                FileId = Convert.ToInt32(json["fileId"].ToString()),
                HasReply = json["hasReply"].ToString() != "0",
                FakeId = Convert.ToInt64(json["fakeId"].ToString()),
                NickName = Convert.ToString(json["nickName"]),
                RemarkName = Convert.ToString(json["remarkName"]),
                CreateDateTime = ConvertTime(Convert.ToInt64(json["dateTime"].ToString())),
                Icon = Convert.ToString(json["icon"]),
                MeaasgeContent = Convert.ToString(json["content"]),
                PlayLength = Convert.ToInt32(json["playLength"].ToString()),
                Length = Convert.ToInt32(json["length"].ToString()),
                Source = Convert.ToString(json["source"]),
                Starred = json["starred"].ToString() != "0",
                Status = Convert.ToInt32(json["status"].ToString()),
                SubType = Convert.ToInt32(json["subtype"].ToString()),
                ShowType = Convert.ToInt32(json["showType"].ToString()),

                Description = Convert.ToString(json["desc"]),
                Title = Convert.ToString(json["title"]),
                AppName = Convert.ToString(json["appName"]),
                ContentUrl = Convert.ToString(json["contentUrl"]),
                BcardNickName = Convert.ToString(json["bcardNickName"]),
                BcardUserName = Convert.ToString(json["bcardUserName"]),
                BcardFakeId = Convert.ToInt64(json["bcardFakeId"].ToString())
            };
        }
        catch
        {
            return null;
        }
    }

    #region 消息相关

    /// <summary>
    /// 消息信息
    /// </summary>
    public class MessageInfo
    {
        /// <summary>
        /// 消息的类型
        /// </summary>
        public int MessageType { get; set; }

        /// <summary>
        /// 消息的Id
        /// </summary>
         public long Id { get; set; }

        /// <summary>
        /// 文件Id
        /// </summary>
        public int FileId { get; set; }

        /// <summary>
        /// 是否有回复
        /// </summary>
        public bool HasReply { get; set; }

        /// <summary>
        /// 微信账户Id
        /// </summary>
        public long FakeId { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 用户备注名
        /// </summary>
        public string RemarkName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDateTime { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string MeaasgeContent { get; set; }

        /// <summary>
        /// 语音长度
        /// </summary>
        public int PlayLength { get; set; }

        /// <summary>
        /// 文件长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 消息来自哪儿
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 是否标记
        /// </summary>
        public bool Starred { get; set; }

        /// <summary>
        /// 消息状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 消息子类型
        /// </summary>
        public int SubType { get; set; }

        /// <summary>
        /// 消息显示类型
        /// </summary>
        public int ShowType { get; set; }

        /// <summary>
        /// 图片描述 = 图文消息有用
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 图文消息的名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 如果是软件分享的链接
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// 分享人的昵称
        /// </summary>
        public string BcardNickName { get; set; }

        /// <summary>
        /// 分享人的用户名 
        /// </summary>
        public string BcardUserName { get; set; }

        /// <summary>
        /// 分享人的Id
        /// </summary>
        public long BcardFakeId { get; set; }

    }

    #endregion

    #region 用户 分组相关
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// 账户Id
        /// </summary>
        public string FakeId { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string ReMarkName { get; set; }

        /// <summary>
        /// Filled from the contact JSON's Username field by GetUserInfo; GetUserID leaves it null.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 个性签名
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 分组Id
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 用户头像地址
        /// </summary>
        public string UserImage { get; set; }
    }
    /// <summary>
    /// 分组信息
    /// </summary>
    public class UserGroupInfo
    {
        /// <summary>
        /// 分组Id
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string GroupName { get; set; }
    }

    #endregion

    #region 功能私有函数
    /// <summary>
    /// 获取用户分组信息
    /// </summary>
    /// <returns>用户的Json格式</returns>
    private static string GetUserGroupJsonData()
    {
        // Reads the logged-in account's own contact record and keeps only its Groups array as JSON
        // text; any failure gives an empty string, which GetGroupList turns into null.
        string jsonData = GetUserJsonData(Login_fakeID);
        if (string.IsNullOrEmpty(jsonData))
        { return string.Empty; }
        else
        {
            try
            {
                JObject jObject = JObject.Parse(jsonData);
                return Convert.ToString(jObject["Groups"]);
            }
            catch { return string.Empty; }
        }
    }
    /// <summary>
    /// 结果集JSON数据
    /// </summary>
    /// <param name="fakeId">账户Id</param>
    /// <returns>Json字符串</returns>
    private static string GetUserJsonData(string fakeId)
    {
        // The fakeid is appended without encoding; the Referer carries the token, and GetJsonData
        // supplies the shared cookies.
        string url = @"https://mp.weixin.qq.com/cgi-bin/getcontactinfo?t=ajax-getcontactinfo&lang=zh_CN&fakeid=" + fakeId;
        string refererUrl = @"https://mp.weixin.qq.com/cgi-bin/getmessage?t=wxm-message&lang=zh_CN&count=50&token=" + Token;
        return GetJsonData(url, refererUrl);
    }

    /// <summary>
    /// 获取结果集JSON数据
    /// </summary>
    /// <param name="url">访问的URL</param>
    /// <param name="refererUrl">Referer Url</param>
    /// <returns>Json字符串</returns>
    private static string GetJsonData(string url, string refererUrl)
    {
        HttpWebRequest getRequest = (HttpWebRequest)WebRequest.Create(url);
        getRequest.CookieContainer = cookieContainer;
        getRequest.Referer = refererUrl;
        // These reads are POSTs whose body carries the token and ajax=1, the same for every
        // endpoint called through this method.
        getRequest.Method = "POST";

        getRequest.UserAgent = @"Mozilla/5.0 (Windows NT 5.1; rv:2.0.1) Gecko/20100101 Firefox/4.0.1";
        getRequest.ContentType = "application/x-www-form-urlencoded";

        string postString = string.Format("token={0}&ajax=1", Token);
        byte[] sendData = Encoding.UTF8.GetBytes(postString);
        getRequest.ContentLength = sendData.Length;

        Stream newStream = getRequest.GetRequestStream();
        newStream.Write(sendData, 0, sendData.Length);

        newStream.Close();

        // No try here, so network and HTTP errors reach the caller. The reply is decoded as UTF-8,
        // whereas the send and login replies use the system default encoding.
        using (HttpWebResponse getResponse = (HttpWebResponse)getRequest.GetResponse())
        {
            StreamReader streamReader = new StreamReader(getResponse.GetResponseStream(), Encoding.UTF8);
            return streamReader.ReadToEnd();
        }
    }

    /// <summary>
    /// 获取页面的HTML代码
    /// </summary>
    /// <param name="pageUrl">页面的URL</param>
    /// <returns>HTML代码</returns>
    protected static string GetPageHtml(string pageUrl)
    {
        // Every failure returns an empty string instead of throwing, so callers see an empty page
        // rather than an error.
        try
        {
            // A plain GET with the shared cookies and no Referer; the token, where needed, is in
            // the URL itself.
            HttpWebRequest myrequest = (HttpWebRequest)WebRequest.Create(pageUrl);
            myrequest.CookieContainer = cookieContainer;
            myrequest.UserAgent = @"Mozilla/5.0 (Windows NT 5.1; rv:2.0.1) Gecko/20100101 Firefox/4.0.1";
            // The response is closed, so that its connection goes back to the pool.
            using (HttpWebResponse webresponse = (HttpWebResponse)myrequest.GetResponse())
            {
                StreamReader streamreader = new StreamReader(webresponse.GetResponseStream(), System.Text.Encoding.UTF8);
                return streamreader.ReadToEnd();
            }
        }
        catch
        { return string.Empty; }
    }

    #endregion

    #region 功能函数

    /// <summary>
    /// MD5加密算法
    /// </summary>
    /// <param name="s">入参</param>
    /// <returns></returns>
    private static string MD5Encrypt(string s)
    {
        var md5 = new MD5CryptoServiceProvider();
        byte[] t = Encoding.UTF8.GetBytes(s);
        // The hash is 16 bytes. Each byte becomes two lowercase hex digits, so 0x0a gives "0a",
        // and the result is 32 characters long.
        t = md5.ComputeHash(t);
        md5.Clear();
        string str = "";
        for (int i = 0; i < t.Length; i++)
        {
            str += Convert.ToString(t[i], 16).PadLeft(2, '0');
        }
        // With 16 bytes the string is already 32 characters, so this padding changes nothing.
        return str.PadLeft(32, '0');
    }

    /// <summary>
    /// 将微信时间格式转换为DateTime类型
    /// </summary>
    /// <param name="time">微信的时间格式</param>
    /// <returns>DateTime类型时间</returns>
    public static DateTime ConvertTime(long time)
    {
        DateTime startTime = new DateTime(1970, 1, 1); // 当地时区
        // The Unix seconds are shifted by 28800 seconds, i.e. eight hours, before being counted
        // from the 1970 base. A time of 3600 gives 9:00 on the first day, not 1:00. The result has
        // an unspecified DateTimeKind.
        long ct = (time + 28800) * TimeSpan.TicksPerSecond + startTime.Ticks;
        DateTime dt = new DateTime(ct);
        return dt;
    }

    /// <summary>
    /// 获取用户的id
    /// </summary>
    /// <returns>用户的唯一id</returns>
    public static string GetMyFakeID()
    {
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/userinfopage?t=wxm-setting&token={0}&lang=zh_CN", Token);
        string html = GetPageHtml(url);
        // Takes the text between "var fakeid = " and the next ';' on the settings page; a missing
        // match gives an empty id.
        string match = "var fakeid = (?<key>.*?);";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string s = m.Groups["key"].Value;
        s = s.Replace("var fakeid =", "");
        // Quotes and '|' are stripped, so a captured "123" becomes 123.
        s = s.Replace("\"", "");
        s = s.Replace("|", "").Trim();
        // Stored in both places; GetUserGroupJsonData reads the top-level field.
        Login_fakeID = s;
        LoginInfo.Login_fakeID = s;
        return s;
    }
    #endregion
    /// <summary>
    /// 获取用户所在的分组ID
    /// </summary>
    /// <returns></returns>
    public static List<UserGroupInfo> GetGroupID()
    {
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/contactmanage?t=user/index&pagesize=10&pageidx=0&type=0&groupid=0&token={0}&lang=zh_CN",
         Token);
    
        string html = GetPageHtml(url);
        // The matched text starts with "groups": — 9 characters — so Substring(9) leaves only the
        // array.
        string match = "\"groups\":(\\[.*?\\])";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string json = m.ToString();
        json = json.Substring(9);

        // This local list shadows the static groups field, which this method leaves unassigned.
        List<UserGroupInfo> groups = new List<UserGroupInfo>();
        JArray jArray = JArray.Parse(json);
        if (jArray != null && jArray.Count > 0)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                groups.Add(new UserGroupInfo()
                {
                    GroupId = Convert.ToInt32(jArray[i]["id"].ToString()),
                    GroupName = Convert.ToString(jArray[i]["name"]),
                });
            }
        }
        return groups;
    }

    /// <summary>
    /// 根据分组ID读取用户
    /// </summary>
    /// <param name="pagesize"></param>
    /// <param name="groupid"></param>
    /// <returns></returns>
    public static List<UserInfo> GetUserID(int pagesize,int groupid)
    {
        // Only page 0 is requested, so at most pagesize users are returned for the group.
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/contactmanage?t=user/index&pagesize={0}&pageidx=0&type=0&groupid={1}&token={2}&lang=zh_CN",
      pagesize, groupid, Token);
        string html = GetPageHtml(url);
        // The matched text starts with {"contacts": — 12 characters — so Substring(12) leaves the
        // array.
        string match = "\\{\"contacts\":(\\[.*?\\])";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string json = m.ToString();
        json = json.Substring(12);
        List<UserInfo> users = new List<UserInfo>();
        JArray jArray = JArray.Parse(json);
       
        if (jArray != null && jArray.Count > 0)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                users.Add(new UserInfo()
                {
                    FakeId = Convert.ToString(jArray[i]["id"]),
                    NickName = Convert.ToString(jArray[i]["nick_name"]).Replace("'", ""),
                    ReMarkName = Convert.ToString(jArray[i]["remark_name"]).Replace("'", ""),
                   GroupID=Convert.ToInt32(jArray[i]["group_id"].ToString()),
                });
            }
        }
        return users;
    }
    /// <summary>
    ///  读取会话记录
    /// </summary>
    /// <returns></returns>
    public static List<MessageInfo> GetMessaeLog(int count1, int day1)
    {
        // Same scrape as GetNewMessaeLog, but without the lastid cut-off, so every listed message
        // is returned.
        string url = string.Format(@"https://mp.weixin.qq.com/cgi-bin/message?t=message/list&count={0}&day={1}&token={2}&lang=zh_CN",
           count1, day1, Token);
        string html = GetPageHtml(url);
        string match = "\\{\"msg_item\":(\\[.*?\\])";
        Regex reg = new Regex(match, RegexOptions.Singleline);
        Match m = reg.Match(html);
        string json = m.ToString();
        json = json.Substring(12);
        List<MessageInfo> messageLogs = new List<MessageInfo>();
        JArray jArray = JArray.Parse(json);

        if (jArray != null && jArray.Count > 0)
        {
            for (int i = 0; i < jArray.Count; i++)
            {   
                // As in GetNewMessaeLog, only these fields are filled; ShowType and the others
                // stay at their defaults.
                messageLogs.Add(new MessageInfo()
                {
                     Id=Convert.ToInt32(jArray[i]["id"]),
                     MessageType=Convert.ToInt16(jArray[i]["type"]),
                     FakeId = Convert.ToInt64(jArray[i]["fakeid"]),
                     NickName = Convert.ToString(jArray[i]["nick_name"]),
                     CreateDateTime = ConvertTime(Convert.ToInt64(jArray[i]["date_time"])),
                     MeaasgeContent = Convert.ToString(jArray[i]["content"]),
                     Source = Convert.ToString(jArray[i]["soure"]),
                     Status=Convert.ToInt32(jArray[i]["msg_status"]),
                     HasReply=Convert.ToBoolean(jArray[i]["has_reply"])
                });
            }
        }
        return messageLogs;
    }
    /// <summary>
    /// 时间设置
    /// </summary>
    public static void Check_cookie_timeout()
    {
        // 有效期内操作不扫描
        if (LoginInfo.LoginCookie == null || LoginInfo.CreateDate.AddMinutes(Convert.ToInt32(strLoingMinutes)) < DateTime.Now)
        {

            // Probing only once the window has passed limits the extra requests. With CreateDate
            // at 10:00 and a 3-minute window, a call at 10:02 does nothing and a call at 10:04
            // probes, logging in again only if the probe fails.
            bool mytoken = CheckToken();
            if (!mytoken)
            {
                GetToken(LoginUser, LoginPasswrod);
            }
        }
    }

    /// <summary>
    /// 提取关键词
    /// </summary>
    /// <param name="text">消息内容</param>
    /// <returns></returns>
    public static string Get_Keyword(string text)
    {
        // Keywords are taken from the <em> highlights in the result page.
        string url = string.Format("http://www.baidu.com/s?wd={0}", Uri.EscapeDataString(text));
        // The request goes through the same helper, so the shared session cookies are attached to
        // this request as well.
        string html = GetPageHtml(url);
        // GetPageHtml gives an empty page when the request fails.
        if (string.IsNullOrEmpty(html))
        {
            // A modal message box stops the calling thread until it is dismissed, which also
            // pauses the auto-reply loop.
            MessageBox.Show("网络异常");
            return "";
        }

        Match m;
        string r = "";
        string s = html;

        m = System.Text.RegularExpressions.Regex.Match(s, @"<em>(?<key>.*?)</em>");
        string sResult = m.Groups[1].ToString();
        // The first match is read again inside the loop; the assignment before the loop only
        // covers the case of no matches, which leaves r empty.
        for (; m.Success; m = m.NextMatch())
        {
            sResult = m.Groups[1].ToString();
            // A highlight already contained in r is skipped. With highlights "ab", "b", "cd" the
            // result is "abcd", because "b" is already inside "ab".
            if (r.IndexOf(sResult) < 0)
            {
                // The keywords are joined as they are, and the result is used whole as the LIKE
                // pattern.
                r = r + sResult;
            }
        }

        return r;
    }

    #region  json数据类
    /// <summary>
    /// Shape of the login JSON reply; GetToken reads ErrCode and ErrMsg.
    /// </summary>
    public class LoginResult
    {


        /// <summary>
        /// The fields only back the public properties that Json.NET fills.
        /// </summary>
        private int ret;
        private int errCode;
        private int showVerifyCode;
        private string errMsg;

        public int Ret
        {
            get { return ret; }
            set { ret = value; }
        }



        public int ErrCode
        {
            get { return errCode; }
            set { errCode = value; }
        }



        public int ShowVerifyCode
        {
            get { return showVerifyCode; }
            set { showVerifyCode = value; }
        }



        public string ErrMsg
        {
            get { return errMsg; }
            set { errMsg = value; }
        }


    }
    #endregion

    #region 静态类
    /// <summary>
    /// 静态类获取COOKIE 时使用的频率 控制在三分钟以内
    /// </summary>
    public static class LoginInfo
    {
        /// <summary>
        /// Copies of the session kept alongside the top-level statics. CreateDate, set at login and
        /// after each batch, drives the probe window in Check_cookie_timeout, and a null
        /// LoginCookie forces a probe.
        /// </summary>
        private static string _token;
        private static CookieContainer _cookie;
        private static DateTime _createdate;
        private static string _fakeid;
        public static string Token
        {
            get { return _token; }
            set { _token = value; }
        }
        public static CookieContainer LoginCookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
        public static DateTime CreateDate
        {
            get { return _createdate; }
            set { _createdate = value; }
        }
        public static string Login_fakeID
        {
            get { return _fakeid; }
            set { _fakeid = value; }
        }
    }
    #endregion
}
