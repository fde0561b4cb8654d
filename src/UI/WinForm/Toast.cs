/*
 * A borderless, topmost window that fits a padded label shows a short message and then closes
 * itself. The timer starts in OnShown rather than in the constructor, so the whole interval counts
 * from when the window appears, and the timer is disposed when the form closes.
 */
using System;
using System.Windows.Forms;
using Quasaren.Minedex.PPT.Constant;

namespace Quasaren.Minedex.PPT.UI.WinForm
{
    /// <summary>
    /// Shows its text for CommonConstant.ToastTime ms, then closes.
    /// </summary>
    public class Toast : Form
    {
        private readonly Timer timer = new Timer { Interval = CommonConstant.ToastTime };

        public Toast(string text)
        {
            // There is no border or taskbar entry to show the caption, so the label below carries
            // the visible text.
            Text = text;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(new Label { Text = text, AutoSize = true, Padding = new Padding(16) });
            // The Forms timer ticks on the UI thread, so Close runs there, and disposing the timer
            // on close leaves a single tick.
            timer.Tick += (sender, e) => Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
