/*
 * Keeps one log window at a time: Instance returns the live form and builds a new one once the
 * previous one is disposed. SetLogs binds a list of LogModel rows to a read-only, fill-docked
 * grid.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using Garrolor.Coe.UI;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Modeless list of the messages an import or export logged, one row per LogModel (its
    /// browsable properties are the columns).
    /// </summary>
    public class LogForm : Form
    {
        private static LogForm _instance;

        private readonly DataGridView _grid;

        public static LogForm Instance
        {
            get
            {
                // A modeless form closed by the user is disposed, so a stale reference must be
                // replaced rather than shown again.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new LogForm();
                }
                return _instance;
            }
        }

        public LogForm()
        {
            Text = "Log";
            Tag = "Log";
            ClientSize = new Size(640, 320);
            StartPosition = FormStartPosition.CenterScreen;
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            };
            Controls.Add(_grid);
            WindowHandle.FixDisplayScaling(this);
            ControlLocalizator.Localize(this);
            ColorsManager.ChangeTheme(this);
        }

        public void SetLogs(List<LogModel> logs)
        {
            // Each call replaces the whole binding, so the grid shows only the latest list; its
            // columns come from the list's item type.
            _grid.DataSource = new BindingSource { DataSource = logs };
        }
    }
}
