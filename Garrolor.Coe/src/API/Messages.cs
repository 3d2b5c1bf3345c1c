using System.Windows.Forms;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Message boxes shown to the user.
    /// </summary>
    public static class Messages
    {
        public static void ShowError(string title, string text)
        {
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
