/*
 * A WPF window that shows a message in a text box; the static ShowDialog builds it and blocks
 * until OK closes it.
 */
using System;
using System.Windows;

namespace CloudWorx.UI
{
    public partial class ResultsDialog : Window
    {
        public ResultsDialog(string title, string message) {
            InitializeComponent();

            Title = title;
            MessageTextBox.Text = message;
        }

        public void OK_Click(Object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Takes message then title, the reverse of the constructor's order.
        /// </summary>
        public static void ShowDialog(string message, string title = "Results"){
            new ResultsDialog(title, message).ShowDialog();
        }
    }
}
