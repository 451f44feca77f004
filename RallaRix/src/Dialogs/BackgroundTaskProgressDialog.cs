using System;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;

namespace RallaRix.Dialogs
{
    /// <summary>
    /// Shows the progress of a background task; Cancel halts it, and the dialog closes when the
    /// task is done.
    /// </summary>
    public class BackgroundTaskProgressDialog : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Left = 12, Top = 36, Width = 300 };
        private readonly Button cancelButton = new Button { Left = 237, Top = 68, Text = "Cancel" };
        private readonly IBackgroundTask task;
        private volatile bool done;

        public BackgroundTaskProgressDialog(IBackgroundTask task, int count, string caption, string message)
        {
            this.task = task;
            Text = caption;
            ClientSize = new System.Drawing.Size(324, 103);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            progressBar.Maximum = Math.Max(count, 1);
            Controls.Add(new Label { Left = 12, Top = 12, Width = 300, Text = message });
            Controls.Add(progressBar);
            Controls.Add(cancelButton);
            CancelButton = cancelButton;
            cancelButton.Click += (s, e) => Close();
            CreateHandle();

            // Both events come from the task's thread.
            task.Progress += (s, e) => BeginInvoke((Action)(() => progressBar.Value = Math.Min((int)s + 1, progressBar.Maximum)));
            task.Done += (s, e) => { done = true; BeginInvoke((Action)CloseWhenShown); };
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            CloseWhenShown();
        }

        /// <summary>
        /// Cancel, Escape and the close box halt the task; the dialog stays until it is done.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!done)
            {
                e.Cancel = true;
                task.HaltWorker();
                cancelButton.Enabled = false;
            }
            base.OnFormClosing(e);
        }

        private void CloseWhenShown()
        {
            if (done && Visible)
                Close();
        }
    }
}
