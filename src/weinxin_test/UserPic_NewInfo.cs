/*
 * Shape that Newtonsoft fills from the page's JSON list. The lowercase property names match the
 * JSON keys, and each entry's articles are in appmsgList.
 */
using System.Collections.Generic;

/// <summary>
/// 后台图文素材
/// </summary>
public class UserPic_NewInfo
{
    public string appId { get; set; }
    public string time { get; set; }
    public int count { get; set; }
    public List<AppMsgInfo> appmsgList { get; set; }

    /// <summary>
    /// 图文素材中的一篇
    /// </summary>
    public class AppMsgInfo
    {
        public string title { get; set; }
        public string desc { get; set; }
    }
}
