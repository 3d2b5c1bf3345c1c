/*
 * Finds the fitting types (elbow, tee or cross) of a category chosen by a subclass, loading
 * families when none are present. GetConnectorFamilies tries three sources in turn: symbols
 * already in the document, the subclass's default family file, and then .rfa files the user picks
 * after agreeing in a Yes/No dialog. Symbols are matched by the part types that follow from the
 * connector type, then passed through a virtual filter hook. Each family load runs in its own
 * transaction. Errors are logged rather than thrown.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader
{
    internal abstract class BaseConnectorFamiliesLoader
    {
        private readonly UIDocument _uiDocument;
        /// <summary>
        /// True when the document displays metric units; only GetMetricString reads it.
        /// </summary>
        protected readonly bool _isMetric;
        protected readonly Document _document;
        /// <summary>
        /// The kind of fitting to look for; it decides which part types GetFamilies accepts.
        /// </summary>
        protected readonly MepConnectorType _connectorType;

        /// <summary>
        /// This constructor sets the type to elbow; the other constructors chain to it and then
        /// overwrite that value.
        /// </summary>
        protected BaseConnectorFamiliesLoader(UIDocument uiDocument, Document document)
        {
            _isMetric = document.DisplayUnitSystem == DisplayUnit.METRIC;
            _document = document;
            _uiDocument = uiDocument;
            _connectorType = MepConnectorType.Elbow;
        }

        protected BaseConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData) : this(
            connectorCreatorInputData.UIDocument, connectorCreatorInputData.Document)
        {
            // Takes the fitting kind from the connector chosen in the tool data.
            _connectorType = connectorCreatorInputData.MepConnector.ConnectorType;
        }

        protected BaseConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData,
                                              MepConnectorType mepConnectorType) : this(
            connectorCreatorInputData.UIDocument, connectorCreatorInputData.Document)
        {
            _connectorType = mepConnectorType;
        }

        protected abstract BuiltInCategory GetCurveCategory();

        /// <summary>
        /// If the returned path does not exist, LoadFamilyFile skips the load without raising an
        /// error, and the search falls through to the user dialog.
        /// </summary>
        protected abstract string GetPathToConnectorFamily();

        public ICollection<FamilySymbol> GetConnectorFamilies()
        {
            try
            {
                ICollection<FamilySymbol> familySymbols = GetFamilies();

                if (familySymbols.Any())
                {
                    return familySymbols;
                }

                // Nothing matches in the document yet, so the default family file is tried before
                // the user is asked anything.
                LoadConnectorFamily();
                familySymbols = GetFamilies();

                if (familySymbols.Any())
                {
                    return familySymbols;
                }

                // The user can decline or cancel here, so this last query may still return an
                // empty collection.
                SelectConnectorFamily();
                return GetFamilies();
            }
            catch (Exception ex)
            {
                // The error is logged and an empty list is returned, so callers can test Any()
                // instead of checking for null.
                CrLog.Write(ex);
                return new List<FamilySymbol>();
            }
        }

        /// <summary>
        /// If the name is not among the matches, the default file is loaded once more and the
        /// search is repeated. The result can be empty. On an exception this overload returns null,
        /// unlike the parameterless one.
        /// </summary>
        public IEnumerable<FamilySymbol> GetConnectorFamilies(string familyName)
        {
            try
            {
                ICollection<FamilySymbol> familySymbols = GetConnectorFamilies();

                if (familySymbols.Any(f => f.FamilyName == familyName))
                {
                    // The Where is deferred and is evaluated each time the caller enumerates the
                    // result.
                    return familySymbols.Where(f => f.FamilyName == familyName);
                }

                LoadConnectorFamily();
                familySymbols = GetConnectorFamilies();

                return familySymbols.Where(f => f.FamilyName == familyName);
            }
            catch (Exception ex)
            {
                CrLog.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Subclasses can narrow the matched symbols here; the default keeps all of them as an
        /// array.
        /// </summary>
        protected virtual ICollection<FamilySymbol> FilterFamilySymbols(IEnumerable<FamilySymbol> familySymbols)
        {
            return familySymbols.ToArray();
        }

        /// <summary>
        /// Gives subclasses the "M_" prefix for metric documents and an empty string otherwise.
        /// </summary>
        protected string GetMetricString()
        {
            if (!_isMetric)
            {
                return string.Empty;
            }

            return "M_";
        }

        private void LoadConnectorFamily()
        {
            LoadFamilyFile(GetPathToConnectorFamily());
        }

        /// <summary>
        /// Nothing is loaded if the user answers No to the first question. The loop ends when a
        /// picked file yields matching symbols, when the file dialog is cancelled, or when the user
        /// declines to try again after a failed load.
        /// </summary>
        private void SelectConnectorFamily()
        {
            if (!ShowDialog(string.Format(ResManager.GetString(Resources.CannotLoadFamiliesDialogMessage),
                                          _connectorType)))
            {
                return;
            }

            ICollection<FamilySymbol> familySymbols = null;
            var finished = false;

            while (!finished && (familySymbols == null || !familySymbols.Any()))
            {
                if (!ShowSelectFamiliesDialog(out var pathtoRfa))
                {
                    finished = true;
                    continue;
                }

                LoadFamilyFile(pathtoRfa);
                familySymbols = GetFamilies();

                if (familySymbols.Count != 0)
                {
                    continue;
                }

                // A loaded file gave no matching symbols, so the user is asked whether to pick
                // another file; No ends the loop.
                finished = !ShowDialog(string.Format(ResManager.GetString(Resources.FailedLoadFamiliesDialogMessage),
                                                     _connectorType));
            }
        }

        /// <summary>
        /// Returns true only for Yes; No or closing the dialog gives false.
        /// </summary>
        private bool ShowDialog(string message)
        {
            const TaskDialogResult yesResult = TaskDialogResult.Yes;

            var taskDialog = new Autodesk.Revit.UI.TaskDialog(ResManager.GetString(Resources.CannotLoadFamiliesDialogTitle))
            {
                MainInstruction = message,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconNone
            };

            TaskDialogResult dialogResult = taskDialog.Show();
            return dialogResult == yesResult;
        }

        /// <summary>
        /// The dialog opens in the library folder. On cancel it returns false and sets the path to
        /// an empty string, which LoadFamilyFile then skips.
        /// </summary>
        private bool ShowSelectFamiliesDialog(out string pathtoRfa)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Title = ResManager.GetString(Resources.LoadFamilyTitle),
                CheckFileExists = true,
                Filter = "Revit Families(*.rfa) | *.rfa",
                RestoreDirectory = true,
                InitialDirectory = Util.GetPathToLibraryFolder(_document)
            };

            // The dialog is shown with the Revit main window's handle as its owner.
            if (dialog.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) == DialogResult.OK)
            {
                pathtoRfa = dialog.FileName;
                return true;
            }

            pathtoRfa = string.Empty;
            return false;
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so after a failed load the caller queries again and
        /// sees no new symbols.
        /// </summary>
        private void LoadFamilyFile(string pathToRfa)
        {
            try
            {
                if (File.Exists(pathToRfa))
                {
                    Util.DoTransaction(_document, "Loading family", () => { _document.LoadFamily(pathToRfa); });
                }
            }
            catch (Exception ex)
            {
                CrLog.Write(ex);
            }
        }

        /// <summary>
        /// Collects the category's family symbols whose family part-type parameter, read as an
        /// integer and cast to PartType, is one of the target part types.
        /// </summary>
        private ICollection<FamilySymbol> GetFamilies()
        {
            PartType[] partTypes = GetPartTypes();
            var category = GetCurveCategory();

            var collector = new FilteredElementCollector(_document);

            IEnumerable<FamilySymbol> familySymbols = collector.OfCategory(category)
                .OfClass(typeof(FamilySymbol)).ToElements().Cast<FamilySymbol>()
                .Where(f =>
                           partTypes.Contains((PartType)f.Family
                                                  .get_Parameter(
                                                      BuiltInParameter.FAMILY_CONTENT_PART_TYPE)
                                                  .AsInteger()));

            return FilterFamilySymbols(familySymbols);
        }

        /// <summary>
        /// A tee also accepts a tap tee, and a cross also accepts a tap cross. Any other type
        /// throws; GetConnectorFamilies catches and logs that and returns an empty list.
        /// </summary>
        private PartType[] GetPartTypes()
        {
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    return [PartType.Elbow];
                case MepConnectorType.Tee:
                    return [PartType.Tee, PartType.TapTee];
                case MepConnectorType.Cross:
                    return [PartType.Cross, PartType.TapCross];
            }

            throw new FailToLoadConnectorFamilyException(_connectorType);
        }
    }
}
