using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garrolor.Coe.UI;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Modeless progress window of the import and export, with a Cancel button. One instance lives
    /// at a time: Instance creates it on first use and Kill closes it.
    /// </summary>
    public class ProgressForm : Form
    {
        private static ProgressForm _instance;

        private readonly ProgressBar _progressBar;
        private readonly Button _cancelButton;

        public static ProgressForm Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new ProgressForm();
                }
                return _instance;
            }
        }

        public bool IsCanceled { get; private set; }

        public ProgressForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            ClientSize = new Size(360, 70);
            _progressBar = new ProgressBar { Location = new Point(10, 10), Size = new Size(340, 20), Minimum = 0 };
            _cancelButton = new Button { Location = new Point(275, 38), Size = new Size(75, 25), Text = "Cancel", Tag = "Cancel" };
            _cancelButton.Click += (s, e) => IsCanceled = true;
            Controls.Add(_progressBar);
            Controls.Add(_cancelButton);
            WindowHandle.FixDisplayScaling(this);
            ControlLocalizator.Localize(this);
            ColorsManager.ChangeTheme(this);
        }

        /// <summary>
        /// Centres the window on a rectangle given as left, top, right, bottom.
        /// </summary>
        public void SetLocation(List<int> rect)
        {
            Location = new Point((rect[0] + rect[2] - Width) / 2, (rect[1] + rect[3] - Height) / 2);
        }

        public void SetMax(int max)
        {
            _progressBar.Value = 0;
            _progressBar.Maximum = Math.Max(max, 0);
            IsCanceled = false;
        }

        /// <summary>
        /// Moves the bar one step and lets the window handle its messages, so a Cancel click is seen.
        /// </summary>
        public void Increment()
        {
            if (_progressBar.Value < _progressBar.Maximum)
            {
                _progressBar.Value++;
            }
            Application.DoEvents();
        }

        public static void Kill()
        {
            if (_instance != null)
            {
                if (!_instance.IsDisposed)
                {
                    _instance.Close();
                    _instance.Dispose();
                }
                _instance = null;
            }
        }
    }
}
