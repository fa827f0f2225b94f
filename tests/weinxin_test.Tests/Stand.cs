using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using weinxin_test;

// weixin's state is static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-ins that stubs/start.sh starts, reached through their own calls.
/// </summary>
static class Stand
{
    public const string MySqlConn = "Server=127.0.0.1;Port=3306;Database=weixin;Uid=weixin;Pwd=weixin;CharSet=utf8mb4;SslMode=None";
    static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));

    static string Call(string name, string form = null)
    {
        using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
        {
            return form == null ? client.DownloadString("http://127.0.0.1/stub/" + name)
                : client.UploadString("http://127.0.0.1/stub/" + name, form);
        }
    }

    /// <summary>Back to the data file: no sessions, nothing sent.</summary>
    public static void Reset()
    {
        Call("reset", "");
        weixin.SendTime = 0;
    }

    /// <summary>A follower sends the account a message; returns its id.</summary>
    public static int Receive(string fakeid, string content)
    {
        return (int)JObject.Parse(Call("receive", "fakeid=" + fakeid + "&content=" + Uri.EscapeDataString(content)))["id"];
    }

    /// <summary>What the account sent, as "fakeid:content" or "fakeid:#appId".</summary>
    public static List<string> Sent()
    {
        return JArray.Parse(Call("sent")).Select(s => s["fakeid"] + ":" + (s["app_id"] != null ? "#" + s["app_id"] : s["content"])).ToList();
    }

    /// <summary>A fresh stand-in and a logged-in session, as the window logs in.</summary>
    public static string Login()
    {
        Reset();
        weixin.LoginUser = "demo_account";
        weixin.LoginPasswrod = "demo_pass";
        return weixin.GetToken(weixin.LoginUser, weixin.LoginPasswrod);
    }

    /// <summary>config.ini beside the test host, by the stand-in tool; key: another machine's.</summary>
    public static void WriteConfig(string key = null)
    {
        string args = string.Format("\"{0}/write_config.py\" \"{1}\"", Stubs, Application.StartupPath) + (key == null ? "" : " \"" + key + "\"");
        Process p = Process.Start(new ProcessStartInfo("python3", args) { UseShellExecute = false });
        p.WaitForExit();
    }

    public static string Log(string type)
    {
        string path = Path.Combine(Application.StartupPath, "log", type + DateTime.Now.ToString("yyyyMMdd") + ".log");
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    public static string Sql(string sql, params MySql.Data.MySqlClient.MySqlParameter[] parameters)
    {
        System.Data.DataTable table = MySqlHelper.GetDataSet(MySqlConn, System.Data.CommandType.Text, sql, parameters).Tables[0];
        return string.Join("|", table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray)));
    }
}

/// <summary>
/// The real window, shown under Xvfb; message boxes it opens are closed and their texts kept.
/// </summary>
sealed class Window : IDisposable
{
    public readonly Weixin_SendGroup_News Form = new Weixin_SendGroup_News();
    public readonly List<string> Boxes = new List<string>();
    readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };

    public Window()
    {
        closer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
            {
                Boxes.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                box.Close();
            }
        };
        closer.Start();
        Form.Show();
    }

    public T Get<T>(string name)
    {
        return (T)typeof(Weixin_SendGroup_News).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(Form);
    }

    public void Set(string name, object value)
    {
        typeof(Weixin_SendGroup_News).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    public void Click(string button)
    {
        Get<Button>(button).PerformClick();
    }

    public static List<string> Items(CheckedListBox list, bool checkedOnly = false)
    {
        return (checkedOnly ? list.CheckedItems.Cast<object>() : list.Items.Cast<object>()).Select(i => i.ToString()).ToList();
    }

    /// <summary>Runs the window's messages until the condition holds or the time is up.</summary>
    public bool Pump(Func<bool> until, int seconds = 5)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!until() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return until();
    }

    public void Dispose()
    {
        closer.Dispose();
        Form.Close();
        Form.Dispose();
    }
}
