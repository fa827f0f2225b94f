using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The group-send window's jobs, driven through the real form against the stand-ins.
/// </summary>
public class WindowTests
{
    /// <summary>The window as the README's start opens it: config.ini written, a fresh stand-in.</summary>
    static Window Open()
    {
        Stand.Reset();
        Stand.WriteConfig();
        // groups is static on weixin, and clearing it makes the window load the groups anew rather
        // than reuse an earlier test's.
        weixin.groups = null;
        Window w = new Window();
        // The window keeps this in a static field, which outlives a window within this process.
        w.Set("appMsgId", "");
        return w;
    }

    [Fact]
    public void Start_LogsInAndListsTheGroups()
    {
        using (Window w = Open())
        {
            // A successful start opens no message box.
            Assert.Empty(w.Boxes);
            Assert.NotEqual("", weixin.Token);
            Assert.True(weixin.CheckToken());
            Assert.Equal(new[] { "0", "2" }, w.Get<ComboBox>("comboBox1").Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(new[] { "1", "2", "3", "8" }, w.Get<ComboBox>("comboBox2").Items.Cast<string>());
        }
    }

    [Theory]
    [InlineData(null)]
    [InlineData("another machine")]
    public void Start_WithoutAConfigForThisMachine_ShowsTheErrorBox(string key)
    {
        Stand.Reset();
        // Deleting config.ini covers the missing-file case. With a key, the file is rewritten for
        // another machine, so this machine's key cannot read it.
        File.Delete(Path.Combine(Application.StartupPath, "config.ini"));
        if (key != null)
        {
            Stand.WriteConfig(key);
        }
        weixin.groups = null;
        using (Window w = new Window())
        {
            // Boxes are gathered by Window's closer timer, so messages are pumped until one is
            // recorded.
            Assert.True(w.Pump(() => w.Boxes.Count > 0));
            Assert.StartsWith("erro", w.Boxes[0]);
        }
    }

    [Fact]
    public void PushUserList_ListsTheChosenGroupsUsersInStep()
    {
        using (Window w = Open())
        {
            // Index 1 picks group 2, whose one follower appears in both lists: the id in
            // checkedListBox1 and the name with the group in checkedListBox3.
            w.Get<ComboBox>("comboBox1").SelectedIndex = 1;
            w.Click("button1");
            Assert.Equal(new[] { "3000000003" }, Window.Items(w.Get<CheckedListBox>("checkedListBox1")));
            Assert.Equal(new[] { "老王组：2" }, Window.Items(w.Get<CheckedListBox>("checkedListBox3")));
        }
    }

    [Fact]
    public void SelectAllAndInvert_CheckBothListsThroughTheMirror()
    {
        using (Window w = Open())
        {
            w.Click("button1");
            CheckedListBox ids = w.Get<CheckedListBox>("checkedListBox1"), names = w.Get<CheckedListBox>("checkedListBox3");
            // A check in the names list is mirrored in the ids list. button5 inverts both lists,
            // leaving only the second follower, and button4 then checks every entry in both.
            names.SetItemChecked(0, true);
            w.Click("button5");
            Assert.Equal(new[] { "小红组：0" }, Window.Items(names, true));
            Assert.Equal(new[] { "3000000002" }, Window.Items(ids, true));
            w.Click("button4");
            Assert.Equal(2, names.CheckedItems.Count);
            Assert.Equal(new[] { "3000000001", "3000000002" }, Window.Items(ids, true));
        }
    }

    [Fact]
    public void GetNews_ListsTheItemsAndOneSummaryLineEach()
    {
        using (Window w = Open())
        {
            w.Click("button3");
            Assert.Equal(new[] { "10000001", "10000002" }, Window.Items(w.Get<CheckedListBox>("checkedListBox2")));
            // Each news item gives one line with its appid, time, article count and a title.
            Assert.Equal("appid:10000001 时间：2026-12-01图文数量：2红烧肉家常做法\r\nappid:10000002 时间：2026-12-08图文数量：1北京烤鸭在家也能做\r\n",
                w.Get<TextBox>("textBox2").Text);
        }
    }

    [Fact]
    public void CheckingANewsItem_KeepsOnlyThatOneAndMakesItTheItemToSend()
    {
        using (Window w = Open())
        {
            w.Click("button3");
            CheckedListBox news = w.Get<CheckedListBox>("checkedListBox2");
            news.SetItemChecked(1, true);
            news.SetItemChecked(0, true);
            // Checking a second item unchecks the first, so one stays checked. The last one
            // checked becomes appMsgId, and a box confirms it.
            Assert.Equal(new[] { "10000001" }, Window.Items(news, true));
            Assert.Equal("10000001", w.Get<string>("appMsgId"));
            Assert.StartsWith("您需要群发的图文编号：10000001", w.Boxes.Last());
        }
    }

    [Fact]
    public void Send_TheTextToEachCheckedUserInTheBackground()
    {
        using (Window w = Open())
        {
            w.Click("button1");
            w.Click("button4");
            w.Get<TextBox>("textBox1").Text = "今晚吃什么";
            Button send = w.Get<Button>("button2");
            send.PerformClick();
            // The click disables the button while the send runs in the background. Pumping for up
            // to 40 seconds waits for the button to come back.
            Assert.False(send.Enabled);
            Assert.True(w.Pump(() => send.Enabled, 40));
            // Only 3000000001 receives the text. The refusing 3000000002 goes to the SendError
            // log, and the label counts one success.
            Assert.Equal(new[] { "3000000001:今晚吃什么" }, Stand.Sent());
            Assert.Contains("发送成功：1", w.Get<Label>("label3").Text);
            Assert.Contains("3000000001今晚吃什么", Stand.Log("Sendok"));
            Assert.Contains("3000000002{", Stand.Log("SendError"));
        }
    }

    [Fact]
    public void Send_TheCheckedNewsItemInsteadOfTheText()
    {
        using (Window w = Open())
        {
            w.Click("button1");
            w.Click("button3");
            w.Get<CheckedListBox>("checkedListBox2").SetItemChecked(1, true);
            w.Get<CheckedListBox>("checkedListBox3").SetItemChecked(0, true);
            Button send = w.Get<Button>("button2");
            send.PerformClick();
            Assert.True(w.Pump(() => send.Enabled, 20));
            Assert.Equal(new[] { "3000000001:#10000002" }, Stand.Sent());
        }
    }

    [Fact]
    public void Send_WithoutUsersOrWithoutContent_SendsNothing()
    {
        using (Window w = Open())
        {
            Button send = w.Get<Button>("button2");
            // With no users loaded, the click only shows a box asking for users and content.
            send.PerformClick();
            Assert.StartsWith("请选择群发用户和输入需要发送的内容或者图文编号", w.Boxes.Last());
            w.Click("button1");
            w.Click("button4");
            w.Get<TextBox>("textBox1").Text = "";
            send.PerformClick();
            // With users checked but the text empty, a second box appears and nothing is sent. The
            // pump waits for both the button and that box.
            Assert.True(w.Pump(() => send.Enabled && w.Boxes.Count == 2, 10));
            Assert.StartsWith("没有输入文字信息或者选择图文编号！", w.Boxes[1]);
            Assert.Empty(Stand.Sent());
        }
    }
}
