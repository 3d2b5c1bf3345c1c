// Stand-in of the host's API (Autodesk.Revit.UI): the host's message dialog. Nothing is shown: the
// title and text go to the console, and the answer comes from HostInput (a TaskDialogResult at its
// head) or is the dialog's default button.
using System;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Yes = 2,
        No = 4,
        Close = 32
    }

    public enum TaskDialogResult
    {
        None = 0,
        Yes = 6,
        No = 7,
        Close = 8
    }

    public enum TaskDialogIcon
    {
        TaskDialogIconNone = 0
    }

    public class TaskDialog : IDisposable
    {
        private readonly string m_title;

        public TaskDialog(string title)
        {
            m_title = title;
        }

        public string MainInstruction { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public TaskDialogResult Show()
        {
            return Answer(m_title, MainInstruction, CommonButtons, DefaultOf(CommonButtons));
        }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return Answer(title, mainInstruction, TaskDialogCommonButtons.Close, TaskDialogResult.Close);
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton)
        {
            return Answer(title, mainInstruction, buttons, defaultButton);
        }

        public void Dispose()
        {
        }

        // The first button in the host's order is the default when none is named.
        private static TaskDialogResult DefaultOf(TaskDialogCommonButtons buttons)
        {
            if ((buttons & TaskDialogCommonButtons.Yes) != 0)
                return TaskDialogResult.Yes;
            if ((buttons & TaskDialogCommonButtons.No) != 0)
                return TaskDialogResult.No;
            return TaskDialogResult.Close;
        }

        private static TaskDialogResult Answer(string title, string text, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton)
        {
            Console.WriteLine("[TaskDialog] " + title);
            if (!string.IsNullOrEmpty(text))
                Console.WriteLine(text);
            TaskDialogResult result = defaultButton;
            if (HostInput.Peek() is TaskDialogResult)
                result = (TaskDialogResult)HostInput.Take();
            Console.WriteLine("[TaskDialog] answer: " + result);
            return result;
        }
    }
}
