/*
 * Revit command that loads steel connection types and lets the user pick one in a dialog. It then
 * collects elements by repeated picking and creates a structural connection from them inside a
 * transaction. An OperationCanceledException reaching Execute returns Cancelled. Other exceptions
 * are logged, shown in a message box and return Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CloudWorx.Tools.ConnectSteels
{
	/// <summary>
	/// Manual mode means the command opens its own transactions, as SafeTransaction does here.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ConnectSteelsTool : CwExternalCommandModeling
	{
		private UIDocument _uiDocument;
		private Document _document;

		public override Result Execute(ExternalCommandData commandData)
		{
			Init(commandData);

			try
			{
				var loader = new ConnectorTypesLoader(commandData.Application.Application, _document);
				loader.LoadSteelConnectorTypes();

				using (var form = new ConnectSteelsWindow(loader.SteelConnectorTypes, _document))
				{
					if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != DialogResult.OK)
						return Result.Cancelled;

					// Element picking happens while this transaction is open, because
					// GetElementIdsToConnect is evaluated as an argument of Create.
					using (var t = new SafeTransaction(_document, "Connect steels"))
					{
						t.Start();
						CreateStructuralConnectionHandler(form.SteelConnectorType);
						t.Commit();
					}
				}
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
			{
				CrLog.Write(ex.Message);
				return Result.Cancelled;
			}
			catch (Exception ex)
			{
				CrLog.Write(ex.Message);
				CrLog.MessageBox(ResManager.GetString(Resources.Info), ex.Message);
				return Result.Failed;
			}

			return Result.Succeeded;
		}

		private void Init(ExternalCommandData commandData)
		{
			_uiDocument = commandData.Application.ActiveUIDocument;
			_document = commandData.Application.ActiveUIDocument.Document;
		}

		private void CreateStructuralConnectionHandler(SteelConnectorType steelConnectorType)
		{
			StructuralConnectionHandler.Create(_document, GetElementIdsToConnect(steelConnectorType.ConnectionOrder), steelConnectorType.Id);
		}

		/// <summary>
		/// Keeps picking until the user cancels, which ends the loop normally and returns what was
		/// gathered. The shared set is handed to the filter and also skips duplicate ids. Any other
		/// pick failure clears everything collected so far, and picking continues.
		/// </summary>
		private IList<ElementId> GetElementIdsToConnect(string statusPrompt)
		{
			var result = new List<ElementId>();
			var appendedElements = new HashSet<ElementId>();

			var filter = new SteelSelectionFilter(_document, appendedElements);
			// statusPrompt, the connector's ConnectionOrder, is inserted into the localized
			// prompt.
			statusPrompt = string.Format(ResManager.GetString(Resources.ConnectSteelsPromtMessage), statusPrompt);
			while (true)
			{
				try
				{
					var r = _uiDocument.Selection.PickObject(ObjectType.Element, filter, statusPrompt);
					var id = r.ElementId;
					if (appendedElements.Add(id))
						result.Add(id);
				}
				catch (Autodesk.Revit.Exceptions.OperationCanceledException)
				{
					break;
				}
				catch (Exception ex)
				{
					CrLog.WriteLine("PickObject failed.\n{0}", ex);
					result.Clear();
				}
			}

			return result;
		}
	}
}
