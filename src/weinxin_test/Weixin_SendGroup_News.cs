/*
 * Runs a Windows Forms screen that pushes either a plain text message or one saved image-text
 * (news) item to chosen WeChat followers, one recipient at a time. On load it decrypts settings
 * from config.ini with a key built from this machine and user, logs in and lists the groups. Users
 * come from the service or an Access table into two index-parallel lists. A BackgroundWorker walks
 * a snapshot of the checked ids and pauses after each send. Static fields carry state between
 * worker and UI: the worker writes progress into QSendinfo, and a one-second timer copies it to
 * the status label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
using System.Threading;
using System.Data.OleDb;

namespace weinxin_test {
    public class Weixin_SendGroup_News : Form {
        /// <summary>
        /// Group id used for the last user fetch; 0 when the group box is empty.
        /// </summary>
        private static int groupid = 0;
        /// <summary>
        /// Progress text written by the send loop on the worker thread and read by timer1_Tick on
        /// the UI thread.
        /// </summary>
        private static String QSendinfo = String.Empty;
        private static String SendFakeid = String.Empty;
        /// <summary>
        /// Copied from textBox1 when sending starts, so edits during a run do not change what is
        /// sent.
        /// </summary>
        private static String SendStr = String.Empty;
        private static bool Send_ort = false;//发送结果
        /// <summary>
        /// Never placed on the form; it only holds the fake ids copied from checkedListBox1 at send
        /// start, so the worker reads a fixed list instead of the live control.
        /// </summary>
        private static CheckedListBox sendlist = new CheckedListBox();
        /// <summary>
        /// Reset at each send start and on reloading news; incremented only when a send call
        /// returns true.
        /// </summary>
        private static int send_sum = 0;//成功发送
        /// <summary>
        /// Empty means text mode; a non-empty id makes the loop send that news item and ignore the
        /// text.
        /// </summary>
        private static String appMsgId = String.Empty;
        private static List<weixin.UserInfo> userlist1;
        private static List<UserPic_NewInfo> News_Pic;
        /// <summary>
        /// Flip flag for timer1_Tick, alternating the label colour on each tick.
        /// </summary>
        private static bool run_time = false;

        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private TextBox textBox1;
        private GroupBox groupBox4;
        private Button button1;
        private Label label1;
        private ComboBox comboBox1;
        private CheckedListBox checkedListBox1;
        private GroupBox groupBox5;
        private CheckedListBox checkedListBox2;
        private GroupBox groupBox6;
        private Label label2;
        private ComboBox comboBox2;
        private Button button2;
        private Button button3;
        private CheckedListBox checkedListBox3;
        private TextBox textBox2;
        private Button button4;
        private Button button5;
        private BackgroundWorker backgroundWorker1;
        private GroupBox groupBox7;
        private System.Windows.Forms.Timer timer1;
        private Label label3;
        private Button button6;
        private Button button7;
        private IContainer components = null;

        public Weixin_SendGroup_News() {
            InitializeComponent();
        }

        private void Weixin_SendGroup_News_Load(object sender, EventArgs e) {
            // If any step throws, the rest of the block, including filling the group list, is
            // skipped and the message box shows the error.
            try {
                //初始化
                label3.Text = "请在 信息推送的时候，控制好间隔时间。出现异常后，请停止发送！";
                textBox1.Text = "优先发送图文信息，且仅在图文和文字信息选择一项发送！如需要独立发送文字信息，请确认未选择任何图文编号！";
                //配置文件解密
                Computer computer = new Computer();
                // The key depends on this machine and this Windows user, so a config.ini encrypted
                // elsewhere will not decrypt here.
                Config.V_Key = computer.MacAddress + computer.CpuID + computer.LoginUserName;//配置管理系统密钥.
                //读取配置文件
                System.Text.StringBuilder temp = new StringBuilder(255);
                // One 255-char buffer is reused for every read; each GetPrivateProfileString call
                // overwrites it before Decrypt reads it.
                string filepath = Application.StartupPath + "\\config.ini";
                //mysql打开
                Config.GetPrivateProfileString("MySql", "Mysql", "轻松烹饪，快乐生活！", temp, 255, filepath);
                MySqlHelper.Conn = Config.Decrypt(temp.ToString());//打开需要先解密.
                //微信相关
                string appname = "Weixin";
                Config.GetPrivateProfileString(appname, "ID", "轻松烹饪，快乐生活！", temp, 255, filepath);
                weixin.LoginUser = Config.Decrypt(temp.ToString());
                Config.GetPrivateProfileString(appname, "pwd", "轻松烹饪，快乐生活！", temp, 255, filepath);
                weixin.LoginPasswrod = Config.Decrypt(temp.ToString());
                Config.GetPrivateProfileString(appname, "fakeid", "轻松烹饪，快乐生活！", temp, 255, filepath);
                weixin.Login_fakeID = Config.Decrypt(temp.ToString());
                Config.GetPrivateProfileString(appname, "timeout", "轻松烹饪，快乐生活！", temp, 255, filepath);
                weixin.strLoingMinutes = Config.Decrypt(temp.ToString());
                //组合登录信息
                weixin.LoginInfo.Login_fakeID = weixin.Login_fakeID;
                weixin.Token = weixin.GetToken(weixin.LoginUser, weixin.LoginPasswrod);//自动登录
                weixin.LoginInfo.Token = weixin.Token;
                //发送间隔
                comboBox2.Items.Add("1");
                comboBox2.Items.Add("2");
                comboBox2.Items.Add("3");
                comboBox2.Items.Add("8");
                comboBox2.SelectedIndex = 0;
                //组
                if (weixin.groups == null) {
                    weixin.groups = weixin.GetGroupID();
                } 
                comboBox1.Items.Clear();
                for (int s = 0; s < weixin.groups.Count(); s++) {
                    comboBox1.Items.Add(weixin.groups[s].GroupId);
                }
                comboBox1.SelectedIndex = 0;
            } catch (Exception ex) {
                MessageBox.Show("erro" + ex.ToString(), "温馨提示！");
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            try {
                button1.Enabled = false;//按钮灰色
                // The short sleep plus DoEvents lets the disabled button repaint before the
                // blocking fetch ties up the UI thread.
                Thread.Sleep(200);
                Application.DoEvents();//处理按钮灰色控件
                //序列化组中用户列表
                if (comboBox1.Text == "") {
                    groupid = 0;
                } else {
                    groupid = int.Parse(comboBox1.Text);
                }
                userlist1 = weixin.GetUserID(1000, groupid);
                //检查框添加
                if (userlist1 == null) {
                    MessageBox.Show("请不要频繁的更新用户信息，系统可能繁忙，自动工具没有检测到用户信息。", "温馨提示！");
                    return;
                }
                // Lists are appended, not cleared, so each click adds the group again; both lists
                // must keep the same order because checks are mirrored by index from
                // checkedListBox3 to checkedListBox1.
                for (int i = 0; i < userlist1.Count(); i++) {
                    checkedListBox1.Items.Add(userlist1[i].FakeId);
                    checkedListBox3.Items.Add(userlist1[i].NickName + "组：" + userlist1[i].GroupID);
                }

            } catch (Exception ee) {
                MessageBox.Show("Error \r\n" + ee.ToString(), "温馨提示！");
            } finally {
                button1.Enabled = true;
            }
        }

        private void button3_Click(object sender, EventArgs e) {
            try {
                News_Pic = MyNewWeixin.GetNewsPic();
                checkedListBox2.Items.Clear();
                // Reloading news drops any chosen news id, clears the text message and the success
                // count.
                appMsgId = "";
                textBox2.Text = "";
                textBox1.Text = "";
                send_sum = 0;
                foreach (var img in News_Pic) {
                    //加载内容
                    String Title = "内容：";
                    // Only the last article's title and description survive this loop; with an
                    // empty appmsgList the label stays 内容：.
                    foreach (var appMsg in img.appmsgList) {
                        Title = appMsg.title + appMsg.desc;
                    }
                    // The list shows appId values, and checkedListBox2_ItemCheck reads them back
                    // as the news id to send.
                    checkedListBox2.Items.Add(img.appId);
                    textBox2.Text += "appid:" + img.appId + " 时间：" + img.time + "图文数量：" + img.count + Title.Replace("&nbsp;", "") + "\r\n";
                }
            } catch (Exception ex) {
                MessageBox.Show("获取图文信息错误！" + ex.ToString(), "温馨提示");
            }
        }

        private void button4_Click(object sender, EventArgs e) {
            // Counts checkedListBox1 but checks checkedListBox3; checkedListBox3_ItemCheck mirrors
            // each check into checkedListBox1, which is what the send reads.
            for (int i = 0; i < checkedListBox1.Items.Count; i++) {
                checkedListBox3.SetItemChecked(i, true);
            }
        }

        private void button5_Click(object sender, EventArgs e) {
            // Inverts checkedListBox3 item by item; the mirroring handler carries each change to
            // checkedListBox1.
            for (int i = 0; i < checkedListBox3.Items.Count; i++) {
                if (checkedListBox3.GetItemChecked(i)) {
                    checkedListBox3.SetItemChecked(i, false);
                } else {
                    checkedListBox3.SetItemChecked(i, true);
                }
            }
        }

        private void button2_Click(object sender, EventArgs e) {
            //判断
            if (checkedListBox1.CheckedItems.Count <= 0) {
                MessageBox.Show("请选择群发用户和输入需要发送的内容或者图文编号", "温馨提示！");
                return;
            }
            // The interval is read before the button greys, so a bad value leaves the button usable.
            int seconds;
            if (!int.TryParse(comboBox2.Text, out seconds)) {
                MessageBox.Show("发送间隔请输入秒数！", "温馨提示！");
                return;
            }
            //发送动作
            button2.Enabled = false;//按钮灰色
            SendStr = textBox1.Text;
            // Seconds to milliseconds, e.g. 2 gives 2000 ms; static so Send_list and the status
            // label both read it.
            weixin.SendTime = 1000 * seconds;
            send_sum = 0;
            // Snapshot of the checked fake ids in display order; the worker uses this copy, not
            // the live control.
            sendlist.Items.Clear();
            for (int i = 0; i < checkedListBox1.CheckedItems.Count; i++) {
                sendlist.Items.Add(checkedListBox1.CheckedItems[i].ToString());
            }
            // The timer only refreshes the label; RunWorkerCompleted stops it again.
            timer1.Enabled = true; // 开始计时
            backgroundWorker1.RunWorkerAsync(); // 异步发送
        }

        /// <summary>
        /// 此函数在异步线程中运行，逐个向用户发送信息
        /// </summary>
        /// <param name="sendlist">发送列表</param>
        /// <param name="sendstr">发送内容</param>
        private void Send_list(CheckedListBox sendlist, String sendstr) {
            // Sends one recipient at a time and pauses SendTime ms after each, including the last;
            // an exception from a send call ends the loop and reaches RunWorkerCompleted as
            // e.Error.
            for (int i = 0; i < sendlist.Items.Count; i++) {
                SendFakeid = sendlist.Items[i].ToString();
                QSendinfo = "即将发送数据： " + i + "条数据，发送的用户：" + SendFakeid;
                Application.DoEvents();
                // The body comes from the static SendStr, not the sendstr parameter; a chosen news
                // id takes priority and the text is not sent.
                if (appMsgId.Length <= 0) {
                    //发送信息
                    Send_ort = MyNewWeixin.SendMessage_ort(SendFakeid, SendStr);
                } else {
                    Send_ort = MyNewWeixin.SendImageTextMessage_ort(SendFakeid, appMsgId);
                }
                //判断发送成功与否
                if (Send_ort) send_sum = send_sum + 1;
                // i is zero-based, so after the first recipient this reads 当前发送数：0.
                QSendinfo = "总发送数据：" + sendlist.Items.Count + " 当前发送数：" + i + "，发送成功：" + send_sum + "\r\n" + "发送到的用户：" + SendFakeid + "，发送状态：" + Send_ort;
                Application.DoEvents();
                //等待间隔
                Thread.Sleep(weixin.SendTime);
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e) {
            // With neither text nor news id nothing is sent and the run completes normally, so the
            // button is re-enabled.
            if (SendStr.Length == 0 && appMsgId.Length == 0) {
                MessageBox.Show("没有输入文字信息或者选择图文编号！", "温馨提示！");
                return;
            }
            Send_list(sendlist, SendStr);
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // The log name is only composed for the summary text; it carries today's date in
            // yyyyMMdd form.
            String weixin_logerror = "\\log\\" + " Sendok 或者 SendError" + DateTime.Now.ToString("yyyyMMdd") + ".log"; //日期log 日志
            QSendinfo = "选择用户数：" + sendlist.Items.Count + "发送成功：" + send_sum.ToString() + "\r\n" + "发送日志：" + weixin_logerror;
            // e.Error is set when Send_list threw; recipients before the failure were already sent
            // and counted.
            if (e.Error != null) {
                MessageBox.Show("发送异常，已停止发送！" + e.Error.ToString(), "温馨提示！");
            }
            Application.DoEvents();
            Thread.Sleep(1000);
            // Runs on the UI thread, so the button and timer can be touched directly.
            button2.Enabled = true;
            timer1.Enabled = false;
        }

        private void checkedListBox2_ItemCheck(object sender, ItemCheckEventArgs e) {
            // Keeps at most one news item checked by unchecking every other index; appMsgId is
            // cleared on each pass, so unchecking the current item returns to text mode.
            for (int ix = 0; ix < checkedListBox2.Items.Count; ++ix) {
                appMsgId = ""; if (ix != e.Index)
                    checkedListBox2.SetItemCheckState(ix, CheckState.Unchecked);
            }
            if (e.NewValue == CheckState.Checked) {
                // e.NewValue is used because ItemCheck fires before the check state changes, so
                // the list does not yet show this item as checked.
                appMsgId = checkedListBox2.Items[e.Index].ToString();
                MessageBox.Show("您需要群发的图文编号：" + appMsgId, "温馨提示！");
            }
        }

        private void textBox1_DoubleClick(object sender, EventArgs e) {
            textBox1.Text = "";
        }

        private void checkedListBox2_SelectedIndexChanged(object sender, EventArgs e) {

        }

        private void checkedListBox3_ItemCheck(object sender, ItemCheckEventArgs e) {
            // The empty catch ignores indexes checkedListBox1 does not have, e.g. when the two
            // lists got out of step.
            try {
                if (e.NewValue == CheckState.Checked) {
                    checkedListBox1.SetItemChecked(e.Index, true);
                } else {
                    checkedListBox1.SetItemChecked(e.Index, false);
                }
            } catch (Exception) {
            }
        }

        private void checkedListBox3_SelectedIndexChanged(object sender, EventArgs e) {

        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e) {

        }

        private void timer1_Tick(object sender, EventArgs e) {
            // Both branches write the same text; only the colour alternates, giving a one-second
            // blink. SendTime / 1000 is integer division, so 3000 shows 3.
            if (run_time) {
                label3.ForeColor = Color.SeaGreen;
                run_time = false;
                label3.Text = "固定发送间隔：" + weixin.SendTime / 1000 + "  + 随机间隔 (1-5) 秒！\r\n" + QSendinfo;
            } else {
                label3.ForeColor = Color.Blue;
                run_time = true;
                label3.Text = "固定发送间隔：" + weixin.SendTime / 1000 + "  + 随机间隔 (1-5) 秒！\r\n" + QSendinfo;
            }
        }

        private void button6_Click(object sender, EventArgs e) {
            try {
                // Uses the users from the last service fetch; rows read back by button7 are not in
                // userlist1 and are not saved here.
                if (userlist1 == null) {
                    MessageBox.Show("请不要频繁的更新用户信息，系统可能繁忙，自动工具没有检测到用户信息。", "温馨提示！");
                    return;
                }
                for (int i = 0; i < userlist1.Count(); i++) {
                    // One insert per user; an exception stops the loop, leaving earlier users
                    // saved.
                    MyNewWeixin.insertUserinfotoAccess(userlist1[i]);
                }
                MessageBox.Show("OK！", "温馨提示！");

            } catch (Exception ee) {
                MessageBox.Show("保存到 Access 错误了！" + ee.ToString(), "温馨提示！");
            }
        }

        private void button7_Click(object sender, EventArgs e) {
            try {
                string sErrMsg;
                // OleDb binds ? parameters by position, so the parameter name plays no part in
                // matching; the group text is passed as a string.
                string strSql = "Select weixinfakeid,weixinnickname,weixingroup from Usercheck where  WeixinGroup = ?";
                OleDbParameter[] parameters = new OleDbParameter[] { new OleDbParameter("@WeixinGroup", comboBox1.Text) };
                DataTable dt = AccessHelper.GetDataTable(out sErrMsg, strSql, AccessHelper._sConnString, parameters);
                // Rows are appended in the same column order button1 uses: fake id on the left,
                // nickname and group on the right.
                if (dt.Rows.Count > 0) {
                    for (int r = 0; r < dt.Rows.Count; r++) {
                        checkedListBox1.Items.Add(dt.Rows[r][0]);
                        checkedListBox3.Items.Add(dt.Rows[r][1] + "组：" + dt.Rows[r][2]);
                    }
                }

            } catch (Exception ee) {
                MessageBox.Show("异常" + ee.ToString(), "温馨提示！");
            }
        }

        protected override void Dispose(bool disposing) {
            // components holds only timer1; the controls are disposed by base.Dispose.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the handlers; the ItemCheck events on the three lists and
        /// the worker events connect the logic above.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Weixin_SendGroup_News));
            this.groupBox1 = new GroupBox();
            this.groupBox5 = new GroupBox();
            this.comboBox1 = new ComboBox();
            this.button1 = new Button();
            this.label1 = new Label();
            this.groupBox2 = new GroupBox();
            this.checkedListBox3 = new CheckedListBox();
            this.checkedListBox1 = new CheckedListBox();
            this.button5 = new Button();
            this.button4 = new Button();
            this.groupBox3 = new GroupBox();
            this.textBox1 = new TextBox();
            this.groupBox4 = new GroupBox();
            this.textBox2 = new TextBox();
            this.button3 = new Button();
            this.checkedListBox2 = new CheckedListBox();
            this.groupBox6 = new GroupBox();
            this.label2 = new Label();
            this.comboBox2 = new ComboBox();
            this.button2 = new Button();
            this.backgroundWorker1 = new BackgroundWorker();
            this.groupBox7 = new GroupBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label3 = new Label();
            this.button6 = new Button();
            this.button7 = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox5);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox1.Location = new Point(0, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(389, 596);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "基础数据准备";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.button7);
            this.groupBox5.Controls.Add(this.button6);
            this.groupBox5.Controls.Add(this.comboBox1);
            this.groupBox5.Controls.Add(this.button1);
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Location = new Point(6, 16);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(377, 96);
            this.groupBox5.TabIndex = 3;
            this.groupBox5.TabStop = false;
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new Point(52, 15);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(77, 24);
            this.comboBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new Point(151, 16);
            this.button1.Name = "button1";
            this.button1.Size = new Size(128, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "推送用户列表";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 23);
            this.label1.Name = "label1";
            this.label1.Size = new Size(40, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "组ID";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button4);
            this.groupBox2.Controls.Add(this.button5);
            this.groupBox2.Controls.Add(this.checkedListBox3);
            this.groupBox2.Controls.Add(this.checkedListBox1);
            this.groupBox2.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox2.Location = new Point(5, 126);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(384, 464);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "获取用户列表";
            // 
            // checkedListBox3
            // 
            this.checkedListBox3.CheckOnClick = true;
            this.checkedListBox3.FormattingEnabled = true;
            this.checkedListBox3.Location = new Point(127, 25);
            this.checkedListBox3.Name = "checkedListBox3";
            this.checkedListBox3.Size = new Size(247, 382);
            this.checkedListBox3.TabIndex = 1;
            this.checkedListBox3.SelectedIndexChanged += new EventHandler(this.checkedListBox3_SelectedIndexChanged);
            this.checkedListBox3.ItemCheck += new ItemCheckEventHandler(this.checkedListBox3_ItemCheck);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new Point(7, 25);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new Size(114, 382);
            this.checkedListBox1.TabIndex = 0;
            this.checkedListBox1.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            // 
            // button5
            // 
            this.button5.Location = new Point(180, 423);
            this.button5.Name = "button5";
            this.button5.Size = new Size(75, 23);
            this.button5.TabIndex = 3;
            this.button5.Text = "反选";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // button4
            // 
            this.button4.Location = new Point(55, 423);
            this.button4.Name = "button4";
            this.button4.Size = new Size(75, 23);
            this.button4.TabIndex = 2;
            this.button4.Text = "全选";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textBox1);
            this.groupBox3.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox3.Location = new Point(403, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(697, 113);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "推送文字信息";
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(6, 25);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(685, 77);
            this.textBox1.TabIndex = 0;
            this.textBox1.DoubleClick += new EventHandler(this.textBox1_DoubleClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBox2);
            this.groupBox4.Controls.Add(this.button3);
            this.groupBox4.Controls.Add(this.checkedListBox2);
            this.groupBox4.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox4.Location = new Point(395, 115);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(705, 331);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "群发图文信息";
            // 
            // textBox2
            // 
            this.textBox2.Location = new Point(186, 25);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new Size(513, 266);
            this.textBox2.TabIndex = 2;
            // 
            // button3
            // 
            this.button3.Location = new Point(372, 297);
            this.button3.Name = "button3";
            this.button3.Size = new Size(115, 26);
            this.button3.TabIndex = 1;
            this.button3.Text = "获取后台图文信息";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // checkedListBox2
            // 
            this.checkedListBox2.CheckOnClick = true;
            this.checkedListBox2.FormattingEnabled = true;
            this.checkedListBox2.HorizontalScrollbar = true;
            this.checkedListBox2.Location = new Point(6, 25);
            this.checkedListBox2.Name = "checkedListBox2";
            this.checkedListBox2.Size = new Size(174, 298);
            this.checkedListBox2.TabIndex = 0;
            this.checkedListBox2.SelectedIndexChanged += new EventHandler(this.checkedListBox2_SelectedIndexChanged);
            this.checkedListBox2.ItemCheck += new ItemCheckEventHandler(this.checkedListBox2_ItemCheck);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label2);
            this.groupBox6.Controls.Add(this.comboBox2);
            this.groupBox6.Controls.Add(this.button2);
            this.groupBox6.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox6.Location = new Point(395, 452);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new Size(705, 56);
            this.groupBox6.TabIndex = 4;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "发送";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 25);
            this.label2.Name = "label2";
            this.label2.Size = new Size(72, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "发送间隔";
            // 
            // comboBox2
            // 
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new Point(93, 21);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new Size(87, 24);
            this.comboBox2.TabIndex = 1;
            // 
            // button2
            // 
            this.button2.Location = new Point(214, 21);
            this.button2.Name = "button2";
            this.button2.Size = new Size(90, 23);
            this.button2.TabIndex = 0;
            this.button2.Text = "开始推送";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label3);
            this.groupBox7.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.groupBox7.Location = new Point(395, 503);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new Size(705, 98);
            this.groupBox7.TabIndex = 5;
            this.groupBox7.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(11, 22);
            this.label3.Name = "label3";
            this.label3.Size = new Size(56, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "label3";
            // 
            // button6
            // 
            this.button6.Location = new Point(45, 62);
            this.button6.Name = "button6";
            this.button6.Size = new Size(101, 23);
            this.button6.TabIndex = 3;
            this.button6.Text = "存入数据库";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new EventHandler(this.button6_Click);
            // 
            // button7
            // 
            this.button7.Location = new Point(179, 62);
            this.button7.Name = "button7";
            this.button7.Size = new Size(113, 23);
            this.button7.TabIndex = 4;
            this.button7.Text = "数据库读取";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new EventHandler(this.button7_Click);
            // 
            // Weixin_SendGroup_News
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1106, 612);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "Weixin_SendGroup_News";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Weixin_SendGroup_News";
            this.Load += new EventHandler(this.Weixin_SendGroup_News_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
