using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garrolor.Coe.Models;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Base of the import and export controllers: the host session they work in, the messages they
    /// log and the per-item statistics shown when a run ends.
    /// </summary>
    public abstract class RvtController
    {
        /// <summary>
        /// Statistic columns of the export.
        /// </summary>
        private static readonly string[] StatColumns = { "Exported", "Unsupported", "Exception" };

        public UIDocument UiDoc { get; }

        public Document Doc { get; }

        public Autodesk.Revit.UI.Selection.Selection RvtSelection => UiDoc.Selection;

        public List<LogModel> Logs { get; set; } = new List<LogModel>();

        /// <summary>
        /// Counts per item and statistic column.
        /// </summary>
        private SortedDictionary<string, SortedDictionary<string, int>> _stats = new SortedDictionary<string, SortedDictionary<string, int>>();

        protected RvtController(UIApplication uiapp)
        {
            UiDoc = uiapp.ActiveUIDocument;
            Doc = UiDoc.Document;
        }

        public virtual void LoadSettings() { }

        public virtual void SaveSettings() { }

        public virtual void Execute() { }

        public virtual void ReadData() { }

        public void InitStats()
        {
            _stats = new SortedDictionary<string, SortedDictionary<string, int>>();
        }

        /// <summary>
        /// Counts one item of the import: a success when error is empty, a failure otherwise.
        /// </summary>
        public void IncrItem(string error, string item)
        {
            Incr(string.IsNullOrEmpty(error) ? "Imported" : "Failed", item);
        }

        /// <summary>
        /// Counts one item of the export in a column: 0 exported, 1 unsupported, 2 exception.
        /// </summary>
        public void IncrItem(int column, string item)
        {
            Incr(StatColumns[column], item);
        }

        private void Incr(string column, string item)
        {
            if (!_stats.TryGetValue(item, out var counts))
            {
                counts = new SortedDictionary<string, int>();
                _stats[item] = counts;
            }
            counts.TryGetValue(column, out var n);
            counts[column] = n + 1;
        }

        /// <summary>
        /// The statistics as text, one line per item.
        /// </summary>
        private string GetStatsText()
        {
            var sb = new StringBuilder();
            foreach (var item in _stats)
            {
                sb.Append(item.Key).Append(": ");
                sb.AppendLine(string.Join(", ", item.Value.Select(c => $"{c.Key} {c.Value}")));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shows the statistics of the run under the given title.
        /// </summary>
        public void ShowItem(string title)
        {
            TaskDialog.Show(title, _stats.Count == 0 ? "Nothing processed." : GetStatsText());
        }

        /// <summary>
        /// Drops what the run gathered once the caller is done with it.
        /// </summary>
        public void Cleanup()
        {
            Logs = new List<LogModel>();
            InitStats();
        }
    }
}
