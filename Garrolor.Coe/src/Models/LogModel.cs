/*
 * One log entry: a message, its level, the elements involved and a file position.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.Models
{
	[Obfuscation(Feature = "renaming", ApplyToMembers = true)]
	public class LogModel
	{
		/// <summary>
		/// Each constant equals the name of the property declared after it.
		/// </summary>
		public const string MESSAGE = "Message";
		[Browsable(true)]
		public string Message { get; set; }

		public const string MESSAGE_LEVEL = "MessageLevel";
		[Browsable(true)]
		public LogLevel MessageLevel { get; set; }

		public const string FAILING_ELEMENT_ID = "FailingElementId";
		/// <summary>
		/// Element ids are hidden from property grids through Browsable(false), while the text
		/// fields stay visible.
		/// </summary>
		[Browsable(false)]
		public ElementId FailingElementId { get; set; }

		public const string FAILING_ELEMENT_IDS = "FailingElementIds";
		[Browsable(false)]
		public List<ElementId> FailingElementIds { get; set; }

		public const string FILE_POS = "FilePos";
		[Browsable(true)]
		public string FilePos { get; set; }

		/// <summary>
		/// This constructor leaves FailingElementIds null, unlike the one below.
		/// </summary>
		public LogModel()
		{
		}

		public LogModel(string message, LogLevel messageLevel, int filePos = -1)
		{
			Message = message;
			MessageLevel = messageLevel;
			FailingElementIds = new List<ElementId>();
            // A negative position, such as the default −1, is shown as N/A.
            FilePos = filePos < 0 ? "N/A" : filePos.ToString();
		}
	}
}
