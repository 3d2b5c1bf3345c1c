/*
 * Holds the inputs of one manual transformation: a mode that picks which of the other properties
 * applies, plus translation, rotation, position and full-transform values. Default starts the
 * delta and translation values at zero; Position, Rotation and Transform stay null.
 */
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using System.Drawing;
using Point = System.Drawing.Point;

namespace CloudWorx
{
    public class ManualTransformationSettings
    {
        public ManualTransformationMode TransformationMode { get; set; }
        public XYZ TranslationInUnits { get; set; }
        public Point TranslationInPixels { get; set; }
        public XYZ RotationDelta { get; set; }
        public XYZ Position { get; set; }
        public XYZ Rotation { get; set; }
        public SCyRgdBdyTxf Transform { get; set; }

        public static readonly ManualTransformationSettings Default = new ManualTransformationSettings()
        {
            RotationDelta = XYZ.Zero,
            TranslationInUnits = XYZ.Zero,
            TranslationInPixels = Point.Empty
        };
    }
}
