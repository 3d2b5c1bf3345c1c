using System.Windows;
using System.Windows.Controls;

namespace CloudWorx.UI
{
    /// <summary>
    /// The half of ResultsDialog that the WPF markup compiler generates from ResultsDialog.xaml,
    /// written as code: the same grid, read-only text box and OK button.
    /// </summary>
    public partial class ResultsDialog
    {
        internal TextBox MessageTextBox;

        public void InitializeComponent()
        {
            Title = "Results";
            Width = 400;
            Height = 300;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var grid = new Grid { Margin = new Thickness(10) };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            MessageTextBox = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            Grid.SetRow(MessageTextBox, 0);
            grid.Children.Add(MessageTextBox);

            var okButton = new Button
            {
                Content = "OK",
                Width = 75,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                IsDefault = true
            };
            okButton.Click += OK_Click;
            Grid.SetRow(okButton, 1);
            grid.Children.Add(okButton);

            Content = grid;
        }
    }
}
