/*
 * Builds one connector type from a PaletteItem XML node. It reads the node's child elements by tag
 * name, then creates a matching StructuralConnectionHandlerType in the document, which needs an
 * open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.IO;
using System.Xml;

namespace CloudWorx.Tools.ConnectSteels
{
	internal class SteelConnectorType
	{
		private const string commandTagName = "Command";
		private const string descriptionTagName = "Description";
		private const string previewTextTagName = "PreviewText";
		private const string typeIdTagName = "TypeId";

		public SteelConnectorType(Document document, XmlNode connectorNode)
		{
			var command = string.Empty;
			var typeId = string.Empty;

			// Unrecognised child tags are ignored; if a tag repeats, the last one wins.
			foreach (XmlNode child in connectorNode.ChildNodes)
				switch (child.Name)
				{
					case commandTagName:
						command = child.InnerText;
						break;
					case descriptionTagName:
						Name = child.InnerText;
						break;
					case previewTextTagName:
						ToolTip = child.InnerText;
						break;
					case typeIdTagName:
						typeId = child.InnerText;
						break;
				};

			// ConnectionOrder is the tooltip's first line, later inserted into the pick prompt.
			ConnectionOrder = new StringReader(ToolTip).ReadLine();
			StructuralConnectionHandlerType = StructuralConnectionHandlerType.Create(document, Name, new Guid(typeId), Name);
		}

		public string Name { get; }

		public string ToolTip { get; }

		public string ConnectionOrder { get; }

		public ElementId Id => StructuralConnectionHandlerType.Id;

		public StructuralConnectionHandlerType StructuralConnectionHandlerType { get; }

		/// <summary>
		/// Supplies the text shown in the combo box.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
