/*
 * Starts the Windows Forms message loop with the group-send window as the main form.
 */
using System;
using System.Windows.Forms;

namespace weinxin_test {
    static class Program {
        [STAThread]
        static void Main() {
            Application.Run(new Weixin_SendGroup_News());
        }
    }
}
