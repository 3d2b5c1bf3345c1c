using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;

namespace CloudWorx
{
    /// <summary>
    /// Picks a box with three points, as the three-point limit box does, and makes it the section
    /// box of the active 3D view.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class SectionBox3Points : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (!GuaranteeView3DNoException())
            {
                return Result.Failed;
            }

            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            LimitBoxDynamicDisplayer.Doc = uidoc.Document;
            IList<XYZ> corners;
            PickTool.ObjectSnapTypes = ObjectSnapTypes.None;
            try
            {
                LimitBoxTool limitBoxTool = new LimitBoxTool(uidoc);
                if (!limitBoxTool.GetLimitBoxCorners(LimitBoxToolType.ThreePoints, out corners))
                {
                    return Result.Cancelled;
                }
            }
            finally
            {
                PickTool.ObjectSnapTypes = null;
                LimitBoxDynamicDisplayer.EndDynamicDisplayLimitbox();
            }

            // The corners are the box origin and its three neighbours, so the box lies in their
            // frame from zero to the edge lengths.
            XYZ edgeX = corners[1] - corners[0];
            XYZ edgeY = corners[2] - corners[0];
            XYZ edgeZ = corners[3] - corners[0];
            Transform frame = Transform.Identity;
            frame.Origin = corners[0];
            frame.BasisX = edgeX.Normalize();
            frame.BasisY = edgeY.Normalize();
            frame.BasisZ = edgeZ.Normalize();
            BoundingBoxXYZ sectionBox = new BoundingBoxXYZ()
            {
                Transform = frame,
                Min = XYZ.Zero,
                Max = new XYZ(edgeX.GetLength(), edgeY.GetLength(), edgeZ.GetLength())
            };

            using (SafeTransaction trans = new SafeTransaction(uidoc.Document, "SectionBox3Points"))
            {
                trans.Start();
                RevitVerUtil.SetSectionBox((View3D)uidoc.Document.ActiveView, sectionBox);
                trans.Commit();
            }
            return Result.Succeeded;
        }
    }
}
