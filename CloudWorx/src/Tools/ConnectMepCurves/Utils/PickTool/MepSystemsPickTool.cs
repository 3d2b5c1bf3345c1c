/*
 * Runs an interactive two-step pick of the MEP curves to connect. The first pick must succeed. The
 * second pick repeats until the pair passes validation: same runtime class, different elements
 * and, for ducts, the same shape. Picking insulation resolves to its host pipe or duct and records
 * the insulation. A cancel at any prompt ends the run with false, and the results are read from
 * the properties afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Selection;
using CloudWorx.Properties;
using CloudWorx.UI;
using System;
using Selection = Autodesk.Revit.UI.Selection.Selection;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.PickTool
{
    internal sealed class MepSystemsPickTool
    {
        private readonly Autodesk.Revit.UI.UIDocument _uiDocument;
        private readonly Document _document;

        public MepSystemsPickTool(Autodesk.Revit.UI.UIDocument uiDocument)
        {
            _uiDocument = uiDocument;
            _document = uiDocument.Document;
        }

        public MEPCurve FirstMepCurve { get; private set; }

        public MEPCurve SecondMepCurve { get; private set; }

        /// <summary>
        /// Holds the insulation from whichever pick last chose insulation; a plain curve pick does
        /// not clear it, so it can belong to either selection.
        /// </summary>
        public InsulationLiningBase InsulationLiningBase { get; private set; }

        /// <summary>
        /// Call this before reading the properties. It returns false on cancel, and FirstMepCurve
        /// stays set even when the second pick is cancelled.
        /// </summary>
        public bool GetElementsForConnection()
        {
            FirstMepCurve = GetElementForConnection(ResManager.GetString(Resources.SelectFirstElement));

            if (FirstMepCurve == null)
            {
                return false;
            }

            // An invalid second pick shows its error and prompts again, while the first selection
            // is kept.
            do
            {
                SecondMepCurve = GetElementForConnection(ResManager.GetString(Resources.SelectSecondElement));

                if (SecondMepCurve == null)
                {
                    return false;
                }
            } while (!ValidateCurves());

            return true;
        }

        private MEPCurve GetElementForConnection(string prompt)
        {
            if (GetElementForConnection(out MEPCurve mepCurve, prompt))
            {
                return mepCurve;
            }

            return null;
        }

        /// <summary>
        /// Loops until the user picks a straight curve or cancels. Wrong picks show an error and
        /// prompt again rather than fail; a cancelled pick raises OperationCanceledException, which
        /// becomes false.
        /// </summary>
        private bool GetElementForConnection(out MEPCurve mepCurve, string prompt)
        {
            while (true)
            {
                mepCurve = null;

                Element element;

                try
                {
                    Selection selection = _uiDocument.Selection;
                    var mepCurvesFilter = new MepCurvesFilter(_document);
                    element = _document.GetElement(
                                                   selection.PickObject(ObjectType.Element, mepCurvesFilter,
                                                                        prompt));
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return false;
                }

                if (element is PipeInsulation pipeInsulation)
                {
                    InsulationLiningBase = pipeInsulation;
                    ElementId elementId = pipeInsulation.HostElementId;
                    // The as-cast gives null when the host is not a pipe; that null fails the
                    // straight-line check below, so the user is prompted again.
                    mepCurve = _document.GetElement(elementId) as Pipe;
                }
                else if (element is DuctInsulation ductInsulation)
                {
                    InsulationLiningBase = ductInsulation;
                    ElementId elementId = ductInsulation.HostElementId;
                    mepCurve = _document.GetElement(elementId) as Duct;
                }
                else if (element is MEPCurve curve)
                {
                    mepCurve = curve;
                }
                else
                {
                    CrLog.MessageBox(ResManager.GetString(Resources.Error),
                                     ResManager.GetString(Resources.SelectionConnectionFailed));
                    continue;
                }

                // Accepts the pick only when the location is a LocationCurve whose curve is a
                // Line; any other curve falls through to the error and the loop repeats.
                if (mepCurve?.Location is LocationCurve { Curve: Line })
                {
                    return true;
                }

                CrLog.MessageBox(ResManager.GetString(Resources.Error),
                                 ResManager.GetString(Resources.OnlyStraightLinesCanBeconnected));
            }
        }

        /// <summary>
        /// Checks in order: same runtime class, different element Id, and for ducts the same shape.
        /// Each failed check shows its own message and leaves the result false.
        /// </summary>
        private bool ValidateCurves()
        {
            var result = false;

            if (FirstMepCurve.GetType() != SecondMepCurve.GetType())
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Error),
                                 ResManager.GetString(Resources.SelectedMustBeOneType));
            }
            else if (FirstMepCurve.Id == SecondMepCurve.Id)
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Error),
                                 ResManager.GetString(Resources.ElementSelectedAlready));
            }
            else
            {
                if (FirstMepCurve is Duct firstDuct)
                {
                    // The classes already matched, so this pattern mainly binds the second duct
                    // for the shape comparison.
                    if (SecondMepCurve is Duct secondDuct &&
                        FitDuctUtil.GetShape(_document, firstDuct.DuctType) !=
                        FitDuctUtil.GetShape(_document, secondDuct.DuctType))
                    {
                        CrLog.MessageBox(ResManager.GetString(Resources.Error),
                                         ResManager.GetString(Resources.DuctDifferentShapes));
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
