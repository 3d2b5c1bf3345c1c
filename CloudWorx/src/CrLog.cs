using System;
using System.IO;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;

namespace CloudWorx
{
	/// <summary>
	/// The add-in's log file (CloudWorx.log in the temporary folder) and its message boxes. Every
	/// box is also written to the log. Format strings follow string.Format; a text without
	/// arguments is taken as it is.
	/// </summary>
	public static class CrLog
	{
		private static readonly object _lock = new object();

		public static string LogFileName { get; } = Path.Combine(Path.GetTempPath(), "CloudWorx.log");

		private static string Format(string fmt, object[] args)
		{
			if (fmt == null)
				return "";
			if (args == null || args.Length == 0)
				return fmt;
			try
			{
				return string.Format(fmt, args);
			}
			catch (FormatException)
			{
				return fmt + " " + string.Join(" ", args);
			}
		}

		private static void Append(string line)
		{
			lock (_lock)
			{
				try
				{
					File.AppendAllText(LogFileName, line + Environment.NewLine);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}

		public static void WriteLine(string fmt, params object[] args)
		{
			Append(Format(fmt, args));
		}

		// Verbose levels 1 and 2 go to the same log, marked with their level.
		public static void WriteLine1(string fmt, params object[] args)
		{
			Append("[1] " + Format(fmt, args));
		}

		public static void WriteLine2(string fmt, params object[] args)
		{
			Append("[2] " + Format(fmt, args));
		}

		public static void WriteLineWithTime(string fmt, params object[] args)
		{
			Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Format(fmt, args));
		}

		public static void Write(string text)
		{
			Append(text);
		}

		public static void Write(Exception ex)
		{
			Append(ex.ToString());
		}

		/// <summary>
		/// The first argument after the text is the detail, e.g. a stack trace; when the text has
		/// no place for it, it goes to the log only.
		/// </summary>
		public static void ErrorBox(string title, string fmt, params object[] args)
		{
			title ??= "Error";
			string msg = Format(fmt, args);
			Append("ErrorBox [" + title + "] " + msg);
			if (args != null && fmt != null && !fmt.Contains("{"))
			{
				foreach (object arg in args)
				{
					if (arg != null)
						Append("  " + arg);
				}
			}
			TaskDialog.Show(title, msg);
		}

		public static void MessageBox(string title, string fmt, params object[] args)
		{
			string msg = Format(fmt, args);
			Append("MessageBox [" + title + "] " + msg);
			TaskDialog.Show(title, msg);
		}

		public static void MessageBox(int titleRscId, int msgRscId, params object[] args)
		{
			MessageBox(CwUtil.RscGetString(titleRscId), CwUtil.RscGetString(msgRscId), args);
		}

		public static TaskDialogResult MessageBox(TaskDialogCommonButtons buttons, string title, string fmt, params object[] args)
		{
			string msg = Format(fmt, args);
			Append("MessageBox [" + title + "] " + msg);
			var dialog = new TaskDialog(title)
			{
				MainInstruction = msg,
				CommonButtons = buttons,
			};
			TaskDialogResult result = dialog.Show();
			Append("  answer " + result);
			return result;
		}

		public static void WarningBox(string title, string msg)
		{
			MessageBox(title, msg);
		}

		public static void InformationBox(string title, string msg)
		{
			MessageBox(title, msg);
		}
	}
}
