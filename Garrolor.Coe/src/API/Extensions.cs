/*
 * Static extension helpers that connect the Revit API with the linear-algebra and Cw transform
 * types. They cover unit factors for feet, a project-location transform cached in static
 * properties, tolerant double comparison, type conversions, string parsing, element collection and
 * creation, solid extraction, and reading and writing parameters. The unit factors and the project
 * transform are shared mutable state: SetUSSurveyFeet and SetProjectTransform rewrite them, and
 * readers see the initial values until SetProjectTransform has run on a document with an active
 * project location. Parameter helpers pass text through StripUnits and GetRegionalNumber before
 * Revit parses it. Several lookups match categories and ids by comparing hash codes with enum
 * integers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Vector3D = SelviZa.LinearAlgebra.Vector3D;
using Garrolor.Coe.Properties;
using Autodesk.Revit.UI;
using System.Collections;
using System.Windows.Forms;

namespace Garrolor.Coe.API
{
    public static class Extensions
    {
        /// <summary>
        /// Meters per foot, using the international foot of 0.3048 by default. Static property
        /// initializers run in textual order, so the millimeter and centimeter factors below are
        /// derived from this value once at type initialization. After that they change only through
        /// SetUSSurveyFeet.
        /// </summary>
        public static double DUT_METERS { get; private set; } = 0.3048;
        public static double DUT_MILLIMETERS { get; private set; } = DUT_METERS * 1000.0;
        public static double DUT_CENTIMETERS { get; private set; } = DUT_METERS * 100.0;
        public const double FEET_TO_INCH = 12;
        /// <summary>
        /// Copy of the last total transform read by SetProjectTransform; it stays identity until
        /// that method succeeds.
        /// </summary>
        public static Transform LastTotalTxf { get; private set; } = Autodesk.Revit.DB.Transform.Identity;
        /// <summary>
        /// Translation, Rotation, Transform, InvTransform and Txf describe one rigid motion. They
        /// are only assigned together in SetProjectTransform, so before that call they hold their
        /// initial values.
        /// </summary>
        public static Vector3D Translation { get; private set; } = Vector3D.ZeroVector;
        public static SelviZa.LinearAlgebra.Quaternion Rotation { get; private set; } = new SelviZa.LinearAlgebra.Quaternion();
        public static Transformation Transform { get; private set; } = new Transformation();
        public static Transformation InvTransform { get; private set; } = new Transformation();
        public static CwRigidTxf Txf { get; private set; } = CwRigidTxf.Identity;

        /// <summary>
        /// Smallest radius handed to Arc.Create by the CreateNewArc overloads, applied through
        /// GetValidRadiusForArc.
        /// </summary>
        const double minArcRadius = 0.001;
        /// <summary>
        /// Default relative tolerance for EQ, and through EQ for GT_EQ, LT_EQ and NormalizeAngle.
        /// </summary>
        const double _eps = 1e-7;

        /// <summary>
        /// Switches the foot definition: true gives the US survey foot, 1200/3937 or about
        /// 0.3048006 m, and false restores 0.3048 m. The two derived factors are recomputed so that
        /// all three stay consistent.
        /// </summary>
        public static void SetUSSurveyFeet(bool bUse)
        {
            DUT_METERS = bUse ? 1200 / 3937.0 : 0.3048;
            DUT_MILLIMETERS = DUT_METERS * 1000.0;
            DUT_CENTIMETERS = DUT_METERS * 100.0;
        }

        /// <summary>
        /// Caches the active project location's total transform in several forms. When the document
        /// or its active location is null, nothing changes and the previous values stay in effect.
        /// </summary>
        public static void SetProjectTransform(Document document)
        {
            if (document == null || document.ActiveProjectLocation == null) { return; }

            Transform totalTxf = document.ActiveProjectLocation.GetTotalTransform();
            LastTotalTxf = new Transform(totalTxf);

            // The three basis vectors of the Revit transform form one 3x3 matrix, which supplies
            // both the rotation and the translation below.
            Vector3D basisX = new Vector3D(totalTxf.BasisX.X, totalTxf.BasisX.Y, totalTxf.BasisX.Z);
            Vector3D basisY= new Vector3D(totalTxf.BasisY.X, totalTxf.BasisY.Y, totalTxf.BasisY.Z);
            Vector3D basisZ = new Vector3D(totalTxf.BasisZ.X, totalTxf.BasisZ.Y, totalTxf.BasisZ.Z);
            Matrix3x3 rotMatrix = new Matrix3x3(basisX, basisY, basisZ);
            
            // The translation is that matrix applied to the negated origin. For example, with an
            // identity basis and origin (10, 0, 0) the translation is (-10, 0, 0).
            Translation = rotMatrix * new Vector3D(-totalTxf.Origin.X, -totalTxf.Origin.Y, -totalTxf.Origin.Z);

            // The quaternion is built from the same matrix, so Rotation and Translation come from
            // one source.
            Rotation = new SelviZa.LinearAlgebra.Quaternion(rotMatrix);

            // InvTransform is derived from Transform at this point, so the two stay paired only
            // because both are reassigned on every call.
            Transform = new Transformation((Point3D)Translation, Rotation);
            InvTransform = Transform.Inverse;

            // The Cw quaternion takes the vector part first and the scalar last.
            CwQuat4D quat = new CwQuat4D(Rotation.Uvw.X, Rotation.Uvw.Y, Rotation.Uvw.Z, Rotation.Scalar);

            // Txf carries the same translation and rotation in the Cw rigid-transform form.
            Txf = new CwRigidTxf(new CwDouble3D(Translation.X, Translation.Y, Translation.Z), quat);
        }

        /// <summary>
        /// Clamps a radius to at least minArcRadius. A radius of 0.5 stays 0.5, while 0.0005, 0 and
        /// negative values become 0.001. NaN also becomes 0.001, because every comparison with NaN
        /// is false.
        /// </summary>
        public static double GetValidRadiusForArc(this double radius)
        {
            if (radius > minArcRadius) { return radius; }

            return minArcRadius;
        }

        /// <summary>
        /// Returns the value unchanged. MToApi and ApiToM apply no unit scaling, so the caller
        /// always gets its input back.
        /// </summary>
        public static double MToApi(this double value)
        {
            return value;
        }

        public static double ApiToM(this double value)
        {
            return value;
        }

        /// <summary>
        /// Compares with a tolerance that is absolute when one side is exactly zero and relative
        /// otherwise. With eps 1e-7, 1000 and 1000.00005 differ by 5e-5; divided by 1000.00005 that
        /// is about 5e-8, so they count as equal. The values 1e-8 and 2e-8 differ by half of the
        /// larger one, so they are not equal, although 0 and 1e-8 are.
        /// </summary>
        public static bool EQ(this double value, double compareTo, double eps)
        {
            if (value == 0.0)
            {
                return Math.Abs(compareTo) <= eps;
            }
            if (compareTo == 0.0)
            {
                return Math.Abs(value) <= eps;
            }
            // Dividing by the larger magnitude makes the test symmetric in its two arguments.
            // Neither side is zero at this point, so the divisor is positive.
            return Math.Abs(value - compareTo) / Math.Max(Math.Abs(value), Math.Abs(compareTo)) <= eps;
        }

        public static bool EQ(this double value, double compareTo)
        {
            return value.EQ(compareTo, _eps);
        }

        /// <summary>
        /// Greater than, or equal within EQ's tolerance. Because EQ is relative, the slack grows
        /// with the size of the operands.
        /// </summary>
        public static bool GT_EQ(this double value, double compareTo)
        {
            return value > compareTo || value.EQ(compareTo);
        }

        public static bool LT_EQ(this double value, double compareTo)
        {
            return value < compareTo || value.EQ(compareTo);
        }

        /// <summary>
        /// Removes whole turns from an angle in radians until it lies strictly between -2π and 2π.
        /// Inputs already in that open range are returned as they are, negatives included, so the
        /// result is not forced into [0, 2π).
        /// </summary>
        public static double NormalizeAngle(this double value)
        {
            double angle = value;
            while (angle.LT_EQ(-2 * Math.PI) || angle.GT_EQ(2 * Math.PI)) // X LT_EQ(-2* PI) || X GT_EQ(2* PI)
            {
                // A value within tolerance of 2π but just below it would floor to 0 turns and stay
                // unchanged, so the loop would never end. Mapping both ±2π cases straight to 0
                // avoids that.
                if (angle.EQ(2 * Math.PI) || angle.EQ(-2 * Math.PI)) // X EQ(2* PI) || X EQ(-2* PI)
                {
                    angle = 0.0;
                }
                else
                {
                    // Math.Floor rounds toward negative infinity, so this step lands in [0, 2π).
                    // For 7π, Floor(3.5) is 3, which leaves π. For -5π, Floor(-2.5) is -3, so 6π
                    // is added, which also leaves π.
                    angle -= Math.Floor(angle / (2 *  Math.PI)) * Math.PI * 2; // X -= Floor(X / (2* PI)) * PI * 2
                }
            }
            return angle;
        }

        

        public static XYZ ToXYZ(this Point3D point3D)
        {
            return new XYZ(point3D.X, point3D.Y, point3D.Z);
        }

        public static XYZ ToXYZ(this Vector3D vector3D)
        {
            return new XYZ(vector3D.X, vector3D.Y, vector3D.Z);
        }

        /// <summary>
        /// Places each 2D point on the z = 0 plane, keeping the input order. A null array throws
        /// when the foreach starts.
        /// </summary>
        public static List<XYZ> Get2DProfile(this Point2D[] points)
        {
            List<XYZ> profile = new List<XYZ>();

            foreach (Point2D pt2d in points) { profile.Add(new XYZ(pt2d.X, pt2d.Y, 0.0)); }

            return profile;
        }

        /// <summary>
        /// Unboxes a double or parses a string. Any other runtime type, including a boxed int or
        /// float, makes the final cast throw InvalidCastException, because unboxing does not
        /// convert between numeric types.
        /// </summary>
        public static double ToDouble(this object obj)
        {
            if (obj is double)
            {
                return (double)obj;
            }
            else if (obj is string)
            {
                // TryParse uses the current culture and sets value to 0 on failure, so unparsable
                // text yields 0 rather than an exception. Text written with a different decimal
                // separator from the culture's can parse to another number or fail.
                double.TryParse((string)obj, out double value);

                return value;
            }
            return (double)obj;
        }

        public static int ToInt(this object obj)
        {
            if (obj is string)
            {
                int.TryParse((string)obj, out int value);

                return value;
            }
            return (int)obj;
        }

        public static int[] ToIntArray(this object obj)
        {
            // Null maps to an empty array so callers can iterate without a check. Any other value
            // must already be an int[].
            if (obj == null) { return new int[0]; }
            return (int[])obj;
        }

        /// <summary>
        /// Reinterprets the bits; in an unchecked context -1 becomes 4294967295 rather than
        /// failing.
        /// </summary>
        public static uint ToUint(this int i)
        {
            return (uint)i;
        }

        /// <summary>
        /// This and the other object-to-type helpers are plain casts that perform no conversion, so
        /// a value of any other type throws InvalidCastException.
        /// </summary>
        public static Point3D ToPoint3D(this object obj)
        {
            return (Point3D)obj;
        }

        public static Point3D[] ToPoint3DArray(this object obj)
        {
            return (Point3D[])obj;
        }

        public static Point2D[] ToPoint2DArray(this object obj)
        {
            return (Point2D[])obj;
        }

        public static GeometricObj ToGeometricObject(this object obj)
        {
            return (GeometricObj)obj;
        }

        public static Point3D ToPoint3D(this XYZ point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        public static Vector3D ToVector3D(this object obj)
        {
            return (Vector3D)obj;
        }

        public static Vector3D ToVector3D(this XYZ point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }

        public static Point2D ToPoint2D(this object obj)
        {
            return (Point2D)obj;
        }

        /// <summary>
        /// Unlike ToPoint2DArray, a null argument returns an empty array here.
        /// </summary>
        public static Point2D[] ToPoints2D(this object obj)
        {
            if (obj == null) { return new Point2D[0]; }
            return (Point2D[])obj;
        }

        public static Quaternion ToQuaternion(this object obj)
        {
            return (Quaternion)obj;
        }

        public static double[] ToDoubleArray(this Point3D pnt)
        {
            return new double[] { pnt.X, pnt.Y, pnt.Z };
        }

        /// <summary>
        /// Produces one uint per entry, in list order, from each nint's hash code passed through
        /// ToUint. An empty list gives an empty array.
        /// </summary>
        public static uint[] ToUintArray(this List<nint> objs)
        {
            uint[] items = new uint[objs.Count];

            int count = 0;
            foreach (nint objId in objs)
            {
                items[count] = ToUint(objId.GetHashCode());
                count++;
            }
            return items;
        }

        /// <summary>
        /// Narrows each component to float and relies on System.Numerics, whose IsIdentity is true
        /// only for exactly (0, 0, 0, 1). A quaternion with scalar -1 describes the same rotation
        /// but is not reported as identity.
        /// </summary>
        public static bool IsIdentity(this Quaternion rotation)
        {
            System.Numerics.Quaternion q =  new System.Numerics.Quaternion((float)rotation.Uvw.X, (float)rotation.Uvw.Y, (float)rotation.Uvw.Z, (float)rotation.Scalar);

            return q.IsIdentity;
        }

        /// <summary>
        /// Builds a Revit rotation by the quaternion's angle about its axis through the origin. A
        /// rotation centre anywhere else has to be applied separately.
        /// </summary>
        public static Transform ToTransform(this Quaternion rotation)
        {
            return Autodesk.Revit.DB.Transform.CreateRotation(rotation.Axis.ToXYZ(), rotation.Angle);
        }

        /// <summary>
        /// Both Point3D and Vector3D overloads convert to XYZ and use Revit's IsAlmostEqualTo with
        /// its default tolerance instead of EQ.
        /// </summary>
        public static bool EqualsWithinAbsoluteTolerance(this Point3D point1, Point3D point2)
        {
            return point1.ToXYZ().IsAlmostEqualTo(point2.ToXYZ());
        }

        public static bool EqualsWithinAbsoluteTolerance(this Vector3D point1, Vector3D point2)
        {
            return point1.ToXYZ().IsAlmostEqualTo(point2.ToXYZ());
        }

        /// <summary>
        /// Null becomes an empty string; any other value uses its own ToString.
        /// </summary>
        public static string ToStringValue(this object value)
        {
            if (value == null) { return string.Empty; }
            return value.ToString();
        }

        /// <summary>
        /// Returns the text unchanged; no lookup takes place.
        /// </summary>
        public static string Translate(this string value)
        {
            return value;
        }

        public static bool IsEmpty(this string value)
        {
            return value == null || value.Length == 0;
        }

        /// <summary>
        /// Appends the extra strings in order. With no extras the value comes back as it is, and a
        /// null value acts as empty, because string concatenation treats null that way.
        /// </summary>
        public static string ConcatWith(this string value, params string[] values)
        {
            return value + string.Concat(values);
        }

        /// <summary>
        /// Uses the culture-sensitive EndsWith, and a null value throws. For example, C:\Data with
        /// suffix \ gives C:\Data\, while C:\Data\ is returned unchanged.
        /// </summary>
        public static string EnsureEndsWith(this string value, string suffix)
        {
            if (!value.EndsWith(suffix))
            {
                return value + suffix;
            }
            return value;
        }

        public static string EnsureEndsWithBackslash(this string value)
        {
            return EnsureEndsWith(value, "\\");
        }

        /// <summary>
        /// Returns the trimmed text after the first occurrence of x. It returns an empty string
        /// when x is absent or ends the value. For example, "Size: 50 mm" with ":" gives "50 mm".
        /// </summary>
        public static string GetAfter(this string value, string x)
        {
            int startingIndex = value.IndexOf(x);
            if (startingIndex == -1)
            {
                return string.Empty;
            }
            int textIndex = startingIndex + x.Length;
            if (textIndex < value.Length)
            {
                return value.Substring(textIndex).Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Case-insensitive comparison in the current culture; two nulls compare equal, but null
        /// and an empty string do not.
        /// </summary>
        public static bool IsEqualTo(this string value, string compareTo)
        {
            return string.Compare(value, compareTo, true) == 0;
        }

        /// <summary>
        /// Case-sensitive counterpart of IsEqualTo, also in the current culture, so "Pipe" and
        /// "pipe" are not alike.
        /// </summary>
        public static bool IsLike(this string value, string compareTo)
        {
            return string.Compare(value, compareTo, false) == 0;
        }

        public static string[] Split(this string value, string regexPattern)
        {
            return Split(value, regexPattern, RegexOptions.None);
        }

        /// <summary>
        /// The separator is a regular expression. A plain "." matches every character, so a literal
        /// dot needs "\.". A null value or pattern throws.
        /// </summary>
        public static string[] Split(this string value, string regexPattern, RegexOptions options)
        {
            return Regex.Split(value, regexPattern, options);
        }

        /// <summary>
        /// Deletes ASCII letters, slashes, superscript digits, quote and degree marks, parentheses,
        /// brackets, the middle dot, percent and several currency signs, then trims the result. For
        /// example, "12.5 mm" becomes "12.5" and "3 m²" becomes "3". Digits, signs, separators and
        /// inner spaces stay.
        /// </summary>
        public static string StripUnits(this string input)
        {
            string regex = @"[A-Za-z/¹²³'""°()·\[\]%$€£¥₩₪฿₫]";

            return Regex.Replace(input, regex, "").Trim();
        }

        /// <summary>
        /// Numbers formatted as strings may use either a comma or a dot as the decimal point character.
        /// This method drops the thousands separator, when both characters are present,
        /// and replaces the decimal point with the one of the current culture on this machine.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetRegionalNumber(this string value)
        {
            // The separator is read from the current culture on each call, so the same input can
            // give different output on different threads or machines.
            string decimalSeperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            string sValue = value;
            if (sValue.Contains(".") & sValue.Contains(","))
            {
                // Now we have to eliminate the thousands separator
                if (sValue.LastIndexOf(".") > sValue.LastIndexOf(","))
                {
                    // Using the dot as the decimal separator so eliminate the comma
                    sValue = sValue.Replace(",", string.Empty);
                }
                else
                {
                    // Using the comma as the decimal separator so eliminate the dot
                    sValue = sValue.Replace(".", string.Empty);
                }
            }

            // Whatever separator remains is taken as the decimal point, so text with only one
            // kind, such as "1,234", is read as a decimal and not as thousands. Example in a comma
            // culture: "1,234.56" first loses its comma, giving "1234.56", and then becomes
            // "1234,56".
            sValue = sValue.Replace(",", decimalSeperator);
            sValue = sValue.Replace(".", decimalSeperator);

            return sValue;
        }

        /// <summary>
        /// Thin wrapper over Document.GetElement; GetById below does the same, and both are used by
        /// other helpers in this class.
        /// </summary>
        public static Element GetElementFromDocument(this Document doc, ElementId id)
        {
            return doc.GetElement(id);
        }


        public static Element GetById(this Document doc, ElementId elementId)
        {
            return doc.GetElement(elementId);
        }

        /// <summary>
        /// Chooses the family or project creation API depending on the document kind. Both draw in
        /// the document's active view, and like every change to the model they need an open
        /// transaction.
        /// </summary>
        public static DetailCurve CreateDetailCurve(this Document doc, Curve curve)
        {
            DetailCurve dcurve = null;
            if (doc.IsFamilyDocument)
            {
                dcurve = doc.FamilyCreate.NewDetailCurve(doc.ActiveView, curve);

            }
            else
            {
                dcurve = doc.Create.NewDetailCurve(doc.ActiveView, curve);
            }
            return dcurve;
        }

        /// <summary>
        /// Same family/project split as CreateDetailCurve, but the curve is placed on the given
        /// sketch plane instead of a view.
        /// </summary>
        public static ModelCurve CreateModelCurve(this Document doc, Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve mcurve = null;
            if (doc.IsFamilyDocument)
            {
                mcurve = doc.FamilyCreate.NewModelCurve(curve, sketchPlane);

            }
            else
            {
                mcurve = doc.Create.NewModelCurve(curve, sketchPlane);
            }

            return mcurve;
        }

        /// <summary>
        /// Creates a new Arc object.  
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="pointOnArc"></param>
        /// <returns></returns>
        public static Arc CreateNewArc(this Document doc, XYZ p1, XYZ p2, XYZ pointOnArc)
        {
            return Arc.Create(p1, p2, pointOnArc);
        }

        /// <summary>
        /// The document is not used. The radius is clamped by GetValidRadiusForArc before
        /// Arc.Create, so a zero radius produces an arc of radius 0.001.
        /// </summary>
        public static Arc CreateNewArc(this Document doc, XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            return Arc.Create(center, radius.GetValidRadiusForArc(), startAngle, endAngle, xAxis, yAxis);
        }

        /// <summary>
        /// Creates a new Arc object.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="plane"></param>
        /// <param name="radius"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <returns></returns>
        public static Arc CreateNewArc(this Document doc, Plane plane, double radius, double startAngle, double endAngle)
        {
            // The radius is clamped the same way as in the centre-and-axes overload.
            return Arc.Create(plane, radius.GetValidRadiusForArc(), startAngle, endAngle);
        }

        /// <summary>
        /// Creates a new Bound Line.  Throws an ArgumentException if the length is less than 1e-9.
        /// 
        /// Creates a new Line. Throws an ArgumentException if the direction is very small.
        /// If the direction of this Line is not a unit vector, it will be normalized.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createBound"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static Line CreateNewLine(this Document doc, XYZ startPoint, XYZ endPoint, bool createBound)
        {
            // The bound form joins the two points. The unbound form keeps the start point and uses
            // the difference end minus start only as its direction.
            if (createBound)
            {
                return Line.CreateBound(startPoint, endPoint);
            }
            else
            {
                return Line.CreateUnbound(startPoint, endPoint - startPoint);
            }
        }

        public static Line CreateNewLineBound(this Document doc, XYZ startPoint, XYZ endPoint)
        {
            return doc.CreateNewLine(startPoint, endPoint, true);
        }

        public static Line CreateNewLineUnbound(this Document doc, XYZ startPoint, XYZ endPoint)
        {
            return doc.CreateNewLine(startPoint, endPoint, false);
        }

        /// <summary>
        /// Adds a sketch plane element to the document, so an open transaction is required.
        /// </summary>
        public static SketchPlane CreateNewSketchPlane(this Document doc, Plane plane)
        {
            return SketchPlane.Create(doc, plane);
        }

        public static void DeleteElement(this Document doc, ElementId elementId)
        {
            doc.Delete(elementId);
        }

        /// <summary>
        /// Both DeleteElement overloads delete by id; the element overload only reads element.Id.
        /// </summary>
        public static void DeleteElement(this Document doc, Element element)
        {
            doc.Delete(element.Id);
        }

        /// <summary>
        /// Wraps one category in an array so that both overloads share the matching loop.
        /// </summary>
        public static List<Element> GetFamilies(this Document doc, BuiltInCategory bic)
        {
            return doc.GetFamilies(new BuiltInCategory[] { bic });
        }

        /// <summary>
        /// Scans every Family in the document and keeps those whose family category matches any of
        /// the given built-in categories. An empty array yields an empty list.
        /// </summary>
        public static List<Element> GetFamilies(this Document doc, BuiltInCategory[] bics)
        {
            List<Element> elements = new List<Element>();


            var col = new FilteredElementCollector(doc);

            var iterator = col.OfClass(typeof(Family)).GetElementIterator();

            while (iterator.MoveNext())
            {
                Family family = iterator.Current as Family;

                foreach (BuiltInCategory biCat in bics)
                {
                    // The match compares the category's hash code with the enum's integer value.
                    // The break adds a family at most once, even when several categories match.
                    if ((int)biCat == family.FamilyCategory.GetHashCode())
                    {
                        elements.Add(family);
                        break;
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns a list of Family Symbols based on the BuiltInCategory
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <returns></returns>
        public static List<Element> GetFamilySymbols(this Document doc, BuiltInCategory bic)
        {
            return doc.GetFamilySymbols(new BuiltInCategory[] { bic });
        }

        /// <summary>
        /// Returns a list of Family Symbols based on the BuiltInCategories
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bics"></param>
        /// <returns></returns>
        public static List<Element> GetFamilySymbols(this Document doc, BuiltInCategory[] bics)
        {
            List<Element> elements = new List<Element>();

            // One category filter per entry, OR-combined, lets elements of any listed category
            // pass. WhereElementIsElementType then keeps only types, not placed instances.
            IList<ElementFilter> filters = new List<ElementFilter>(bics.Count());

            foreach (BuiltInCategory bic in bics)
            {
                filters.Add(new ElementCategoryFilter(bic));
            }

            LogicalOrFilter orCatFilter = new LogicalOrFilter(filters);

            var iterator = new FilteredElementCollector(doc).WherePasses(orCatFilter).WhereElementIsElementType().GetElementIterator();


            while (iterator.MoveNext())
            {
                Element elem = iterator.Current;

                foreach (BuiltInCategory biCat in bics)
                {

                    // The collector has already filtered by category; this loop repeats the check
                    // with the hash-code comparison and skips elements that have no category.
                    if (elem.Category != null && (int)biCat == elem.Category.GetHashCode())
                    {
                        elements.Add(elem);
                        break;
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Gets a list of elements in the Model based on the BuiltInCategory.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <returns></returns>
        public static List<Element> GetFromModel(this Document doc, BuiltInCategory bic)
        {
            return doc.GetFromModel(new BuiltInCategory[] { bic });
        }

        /// <summary>
        /// Gets a list of elements in the Model based on the list of BuiltInCategories.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bics"></param>
        /// <returns></returns>
        public static List<Element> GetFromModel(this Document doc, BuiltInCategory[] bics)
        {
            // Same OR filter as GetFamilySymbols but restricted to non-type elements, so placed
            // model elements come back rather than their types.
            IList<ElementFilter> filters = new List<ElementFilter>(bics.Count());

            foreach (BuiltInCategory bic in bics)
            {
                filters.Add(new ElementCategoryFilter(bic));
            }

            LogicalOrFilter orCatFilter = new LogicalOrFilter(filters);

            var col = new FilteredElementCollector(doc);

            // WherePasses and WhereElementIsNotElementType narrow the collector itself, so their
            // return values need not be kept before ToList.
            col.WherePasses(orCatFilter).WhereElementIsNotElementType();

            return col.ToList<Element>();
        }

        public static List<Element> GetFromModel(this Document doc, ElementId categoryId)
        {
            // A single category id wrapped in an OR filter behaves like that one category filter.
            List<ElementFilter> filters = new List<ElementFilter>() { new ElementCategoryFilter(categoryId)
            };

            LogicalOrFilter categoryFilter = new LogicalOrFilter(filters);

            var col = new FilteredElementCollector(doc);

            col.WherePasses(categoryFilter).WhereElementIsNotElementType();

            return col.ToList<Element>();
        }

        /// <summary>
        /// Gets a list of objects based on the passed in type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<T> GetByClass<T>(this Document doc)
        {
            List<T> elements = new List<T>();

            var col = new FilteredElementCollector(doc);

            var iterator = col.OfClass(typeof(T)).GetElementIterator();

            while (iterator.MoveNext())
            {
                T t = (T)Convert.ChangeType(iterator.Current, typeof(T));

                if (t != null)
                {
                    elements.Add(t);
                }
            }
            return elements;
        }

        /// <summary>
        /// ElementId.ToString gives the id's integer text, and Enum.Parse accepts a numeric string
        /// even when no named member has that value. A null category or a failed parse leaves
        /// (BuiltInCategory)(-1).
        /// </summary>
        public static BuiltInCategory ToBuiltinCategory(this Category cat)
        {
            BuiltInCategory bic = (BuiltInCategory)(-1); ;
            try
            {
                bic = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), cat.Id.ToString());
            }
            catch
            {
            }
            return bic;
        }

        /// <summary>
        /// Looks first for a document category whose id hash code equals the enum's integer. If
        /// none matches, it asks Categories.get_Item, and any exception there results in null.
        /// </summary>
        public static Category ToCategory(this BuiltInCategory bic, UIDocument uidoc)
        {
            foreach (Category cat in uidoc.Document.Settings.Categories)
            {
                if (cat.Id.GetHashCode() == (int)bic)
                {
                    return cat;
                }
            }

            Category c = null;
            try
            {
                c = uidoc.Document.Settings.Categories.get_Item(bic);
            }
            catch (Exception)
            {
            }

            return c;
        }

        /// <summary>
        /// Same hash-code search by id but without the fallback; returns null when nothing matches.
        /// </summary>
        public static Category ToCategory(this ElementId id, UIDocument uidoc)
        {
            foreach (Category cat in uidoc.Document.Settings.Categories)
            {
                if (cat.Id.GetHashCode() == id.GetHashCode())
                {
                    return cat;
                }
            }
            return null;
        }

        /// <summary>
        /// Revit accepts 0 for the start point and 1 for the end point.
        /// </summary>
        public static XYZ GetCurvePoint(this Curve curve, int index)
        {
            return curve.GetEndPoint(index);
        }

        /// <summary>
        /// Get The XYZ of the first point(s) on the curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetStartPoint(this Curve curve)
        {
            // Each call tessellates the whole curve, which costs more than reading a single end
            // point.
            return curve.Tessellate().First();
        }

        /// <summary>
        /// Get The XYZ of the last point(s) on the curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static XYZ GetLastPoint(this Curve curve)
        {
            // Copies the tessellation into a list before taking its last point, so the curve is
            // again tessellated in full.
            List<XYZ> pts = curve.Tessellate().ToList();

            return pts.Last();
        }

        /// <summary>
        /// Treats null, a solid without faces and a solid without edges as empty. Being an
        /// extension method, it can be called on the null from an "as Solid" cast, which the
        /// GetSolids overloads rely on.
        /// </summary>
        public static bool IsEmpty(this Solid solid)
        {
            if (null == solid || solid.Faces.Size == 0 || solid.Edges.Size == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collect the Solids from the GeometryElement of the passed in Element, using the passed in Options
        /// </summary>
        /// <param name="elementA"></param>
        /// <param name="geOptions"></param>
        /// <returns></returns>
        public static List<Solid> GetSolids(this Element elementA, Options geOptions)
        {
            GeometryElement geomElemA = elementA.get_Geometry(geOptions);

            List<Solid> solids = new List<Solid>();

            // A null geometry element gives an empty list.
            if (geomElemA == null)
            {
                return solids;
            }

            // Each top-level object is kept if it is a non-empty solid. Otherwise it is checked
            // for being a GeometryInstance whose symbol geometry is expanded. Only one level of
            // instances is expanded, and solids nested deeper or non-solid geometry are dropped.
            foreach (GeometryObject geomObjA in geomElemA)
            {
                Solid solidA = geomObjA as Solid;

                if (!solidA.IsEmpty())
                {
                    solids.Add(solidA);
                }
                else
                {
                    if (geomObjA is GeometryInstance geomInstanceA)
                    {
                        // GetTransformed applies the instance placement, so these solids share the
                        // coordinates of the top-level solids.
                        foreach (GeometryObject geomInstObjA in geomInstanceA.SymbolGeometry.GetTransformed(geomInstanceA.Transform))
                        {
                            Solid instObjASolid = geomInstObjA as Solid;

                            if (!instObjASolid.IsEmpty())
                            {
                                solids.Add(instObjASolid);
                            }
                        }
                    }
                }
            }

            return solids;
        }

        /// <summary>
        /// Collect the Solids from the GeometryElement of the passed in Element, using the passed in Options
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="geOptions"></param>
        /// <returns></returns>
        public static List<Solid> GetSolids(this Element elem, Options geOptions, Transform transform)
        {
            GeometryElement geomElemA = elem.get_Geometry(geOptions);

            List<Solid> solids = new List<Solid>();

            // The path depends on whether the element is an Instance, and the transform argument
            // is used only in the non-instance path.
            Instance instance = elem as Instance;

            if (instance != null)
            {
                foreach (GeometryObject geomObjA in geomElemA)
                {
                    Solid solidA = geomObjA as Solid;

                    if (!solidA.IsEmpty())
                    {
                        solids.Add(solidA);
                    }
                    else
                    {
                        if (geomObjA is GeometryInstance geomInstanceA)
                        {
                            // SymbolGeometry is read without GetTransformed here, so these solids
                            // stay in the symbol's own coordinates, unlike in the first GetSolids
                            // overload.
                            foreach (GeometryObject geomInstObjA in geomInstanceA.SymbolGeometry)
                            {
                                Solid instObjASolid = geomInstObjA as Solid;

                                if (!instObjASolid.IsEmpty())
                                {
                                    solids.Add(instObjASolid);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-instance geometry is mapped through the inverse of the given transform, and
                // nested GeometryInstances are not expanded in this path.
                foreach (GeometryObject geomObjA in geomElemA.GetTransformed(transform.Inverse))
                {
                    Solid solidA = geomObjA as Solid;

                    if (!solidA.IsEmpty())
                    {
                        solids.Add(solidA);
                    }
                }
            }

            return solids;
        }

        /// <summary>
        /// Prefers the formatted value string. Only when Revit gives none does it fall back to the
        /// referenced element's name for id parameters, or to the raw string otherwise. A null
        /// parameter or an unresolved value ends as an empty string.
        /// </summary>
        public static string ParseParameter(this Parameter p, Element elem)
        {
            string val = string.Empty;
            if (p != null)
            {
                val = p.AsValueString();
                if (val == null)
                {
                    if (p.StorageType == StorageType.ElementId)
                    {
                        Element e = elem.Document.GetElementFromDocument(p.AsElementId());
                        if (e != null)
                        {
                            val = e.Name;
                        }
                    }
                    else
                    {
                        val = p.AsString();
                    }
                }
            }
            return val ?? string.Empty;
        }

        public static string ParseParameter(this Parameter param, Document doc)
        {
            return ParseParameter(param, doc, false);
        }

        public static string ParseParameter(this Parameter param, Document doc, bool projectUnits)
        {
            return ParseParameter(param, doc, projectUnits, false);
        }

        /// <summary>
        /// Returns text for each storage type: integers as digits, strings as stored, doubles
        /// either formatted in project display units or as the raw internal value, and element ids
        /// as the referenced element's name. A null parameter or a null result becomes an empty
        /// string.
        /// </summary>
        public static string ParseParameter(this Parameter param, Document doc, bool projectUnits, bool stripUnits)
        {
            string s = null;
            if (param == null)
            {
                return string.Empty;
            }
            switch (param.StorageType)
            {
                case StorageType.Integer:
                    s = param.AsInteger().ToString();
                    if (stripUnits)
                    {
                        s = s.StripUnits();
                    }
                    break;
                case StorageType.String:
                    s = param.AsString();
                    break;
                case StorageType.Double:
                    if (projectUnits)
                    {
                        s = param.AsValueString();
                        if (stripUnits)
                        {
                            s = s.StripUnits();
                        }
                    }
                    else
                    {
                        // The raw double is in Revit internal units and printed in the current
                        // culture. For example, a length of 1 m comes out near 3.28084, since
                        // lengths are stored in feet.
                        s = param.AsDouble().ToString();
                        if (stripUnits)
                        {
                            s = s.StripUnits();
                        }
                    }
                    break;
                case StorageType.ElementId:
                    ElementId eid = param.AsElementId();
                    if (eid != null)
                    {
                        Element e = doc.GetById(eid);
                        if (e != null)
                        {
                            s = e.Name;
                            // The Material, Level, Room, Space and Phase checks each overwrite s
                            // with the Name read through that type, and the last check restores
                            // e.Name if s ended up null.
                            Autodesk.Revit.DB.Material m = e as Autodesk.Revit.DB.Material;
                            if (m != null)
                            {
                                s = m.Name;
                            }
                            Level l = e as Level;
                            if (l != null)
                            {
                                s = l.Name;
                            }
                            Autodesk.Revit.DB.Architecture.Room r = e as Autodesk.Revit.DB.Architecture.Room;
                            if (r != null)
                            {
                                s = r.Name;
                            }
                            Autodesk.Revit.DB.Mechanical.Space sp = e as Autodesk.Revit.DB.Mechanical.Space;
                            if (sp != null)
                            {
                                s = sp.Name;
                            }
                            Phase ph = e as Phase;
                            if (ph != null)
                            {
                                s = ph.Name;
                            }
                            if (s == null)
                            {
                                s = e.Name;
                            }
                        }
                        // Resolved ids return here, so the final null check below is reached only
                        // by the other storage types.
                        return s ?? string.Empty;
                    }
                    else
                    {
                        s = param.AsElementId().ToString();
                    }
                    break;
                default:
                    s = param.AsString();
                    break;
            }
            return s == null ? string.Empty : s;
        }

        /// <summary>
        /// Writes text into a parameter according to its storage type. Read-only parameters are
        /// left untouched, without an error.
        /// </summary>
        public static void SetParameterValue(this Parameter param, string input)
        {
            if (param.IsReadOnly)
            {
                return;
            }

            switch (param.StorageType)
            {
                case StorageType.Double:
                    // A problem could arise, if the string formatting and parsing is performed in another culture than Revit
                    param.SetValueString(input);
                    break;
                case StorageType.ElementId:
                    // This is just a guess, but maybe the user has given a valid element id integer
                    int id;
                    // An integer string sets that element id, and "(none)" in any letter case
                    // clears the reference to InvalidElementId. Any other text leaves the
                    // parameter unchanged.
                    if (Int32.TryParse(input, out id))
                    {
                        ElementId eId = new ElementId((long)id);
                        param.Set(eId);
                    }
                    if (input.IsEqualTo("(none)"))
                    {
                        param.Set(ElementId.InvalidElementId);
                    }
                    break;
                case StorageType.Integer:
                    // Integer and None storage go through SetValueString, which reads the text
                    // with the parameter's display formatting.
                    param.SetValueString(input);
                    break;
                case StorageType.None:
                    param.SetValueString(input);
                    break;
                case StorageType.String:
                    param.Set(input);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Accepts a value of any runtime type through dynamic, so for non-string input the Set
        /// overload is chosen at run time from the value's actual type. Any exception from Revit or
        /// from the runtime binder is caught and discarded, and the method simply returns.
        /// </summary>
        public static void SetParameterValue(this Parameter p, dynamic val, string decimalSeparator)
        {
            if (p != null)
            {
                try
                {
                    switch (p.StorageType)
                    {
                        case StorageType.Double:
                            // We're going to rely on th last parameter (decimal separator) passed in to determine if anything
                            // needs to got here.  The intent was never to use the RegionalSettings.Instance.DecimalSeparator
                            // at this point of the method, although we could.

                            if (val is string value)
                            {
                                // GetRegionalNumber first rewrites every separator to the current
                                // culture's decimal separator. Then the separator given by
                                // RegionalSettings is replaced with decimalSeparator before
                                // SetValueString parses the text.
                                p.SetValueString(value.GetRegionalNumber().Replace(RegionalSettings.DecimalSeparator(), decimalSeparator));
                            }
                            else
                            {
                                p.Set(val);
                            }
                            break;
                        case StorageType.ElementId:
                            if (val is ElementId)
                            {
                                // An ElementId is set directly; returning here skips the shared
                                // break but has the same effect.
                                p.Set(val);
                                return;
                            }
                            else
                            {
                                // -1 is the value of InvalidElementId, so when val is neither an
                                // int nor a string no Set call happens.
                                int id = -1;
                                if (val is int)
                                {
                                    id = (int)val;
                                }
                                else if (val is string s)
                                {
                                    int.TryParse(s, out id);
                                }
                                ElementId eId = new ElementId((long)id);

                                if (eId != ElementId.InvalidElementId)
                                {
                                    p.Set(eId);
                                }
                            }
                            break;
                        case StorageType.Integer:
                            int valInt = 0;
                            string text = val.ToString();

                            // Text is tried first as an integer, then as a double rounded by
                            // Convert.ToInt32, which rounds halves to even. In a dot culture,
                            // "2.5" gives 2 and "3.5" gives 4. Text that parses as neither is
                            // ignored.
                            if (int.TryParse(text.GetRegionalNumber(), out valInt))
                            {
                                p.Set(valInt);
                            }
                            else
                            {
                                double dValue = 0;

                                if (double.TryParse(text.GetRegionalNumber(), out dValue))
                                {
                                    valInt = Convert.ToInt32(dValue);
                                    p.Set(valInt);
                                }
                            }
                            break;
                        default:
                            // Other storage types pass the value straight to Set, with the
                            // overload resolved from its runtime type.
                            p.Set(val);
                            break;
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static Autodesk.Revit.DB.Parameter GetParameterByName(this Element element, string parameterName)
        {
            return element.LookupParameter(parameterName);
        }

        /// <summary>
        /// Linear scan over the element's parameters comparing id hash codes; returns null when
        /// none matches.
        /// </summary>
        public static Parameter GetParameterObj(this Element elem, ElementId id)
        {
            foreach (Autodesk.Revit.DB.Parameter p in elem.Parameters)
            {
                if (p.Id.GetHashCode() == id.GetHashCode())
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Exceptions from the move are caught and discarded, so a failed move gives no signal to
        /// the caller.
        /// </summary>
        public static void MoveElement(this Element element, Document doc, XYZ vector)
        {
            try
            {
                ElementTransformUtils.MoveElement(doc, element.Id, vector);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies within the element's own document, offset by translation, and resolves each new
        /// id back to an element. Ids that resolve to null are skipped.
        /// </summary>
        public static List<Element> CopyElement(this Element element, XYZ translation)
        {
            List<Element> elems = new List<Element>();
            ICollection<ElementId> ids = ElementTransformUtils.CopyElement(element.Document, element.Id, translation);

            foreach (ElementId id in ids)
            {
                Element el = element.Document.GetById(id);
                if (el != null)
                {
                    elems.Add(el);
                }
            }

            return elems;
        }

        public static void RotateElement(this Element element, Document doc, XYZ point, XYZ axis, double angle)
        {
            // The axis is a bound line from point to point plus axis, so axis must have a usable
            // length for CreateBound. The angle is in radians.
            XYZ p2 = point + axis;
            Autodesk.Revit.DB.Line axisline = doc.CreateNewLine(point, p2, true);

            ElementTransformUtils.RotateElement(doc, element.Id, axisline, angle);
        }

        public static void RotateElement(this Element element, XYZ point, Quaternion q)
        {
            // Same as the other RotateElement, but with the quaternion's axis and angle and the
            // element's own document.
            XYZ p2 = point + q.Axis.ToXYZ();
            Autodesk.Revit.DB.Line axisline = element.Document.CreateNewLine(point, p2, true);

            ElementTransformUtils.RotateElement(element.Document, element.Id, axisline, q.Angle);
        }

        public static void UpdateGraphics(this Element element, Document doc)
        {
            // A move by XYZ.Zero through MoveElement keeps the element in place, and any exception
            // is swallowed there.
            element.MoveElement(doc, XYZ.Zero);
        }


        public static void ActivateSymbol(this FamilySymbol symbol)
        {
            // Only an inactive symbol is activated, followed by a regeneration of its document.
            // Null or already active symbols trigger nothing. An open transaction is required for
            // the activation.
            if (null != symbol && !symbol.IsActive)
            {
                symbol.Activate();
                symbol.Document.Regenerate();
            }
        }

        /// <summary>
        /// Returns the FamilySymbol at index
        /// </summary>
        /// <param name="family"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static FamilySymbol GetFamilySymbol(this Family family, int index)
        {
            // Counts in the order returned by GetFamilySymbols; a negative or too large index
            // returns null.
            int count = 0;

            foreach (FamilySymbol symbol in family.GetFamilySymbols())
            {
                if (count == index)
                {
                    return symbol;
                }
                count++;
            }
            return null;
        }

        /// <summary>
        /// Returns the FamilySymbol based on the Element.Name
        /// </summary>
        /// <param name="family"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static FamilySymbol GetFamilySymbol(this Family family, string name)
        {
            // Returns the first symbol whose name matches case-insensitively, or null when none
            // does.
            return family.GetFamilySymbols().FirstOrDefault(s => s.Name.IsEqualTo(name));
        }

        /// <summary>
        /// Returns a list of FamilySymbols for the passed in Family
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static List<FamilySymbol> GetFamilySymbols(this Family family)
        {
            // Resolves each symbol id in GetFamilySymbolIds order and keeps only the elements that
            // are FamilySymbols.
            List<FamilySymbol> symbols = new List<FamilySymbol>();

            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                FamilySymbol sym = family.Document.GetElementFromDocument(id) as FamilySymbol;
                if (null != sym)
                {
                    symbols.Add(sym);
                }
            }

            return symbols;
        }

        /// <summary>
        /// Reads the family's part type integer; -1 stands for a null family or a missing
        /// parameter.
        /// </summary>
        public static int GetPartType(this Family family)
        {
            if (family != null)
            {
                Parameter p = family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
                if (p != null)
                {
                    return p.AsInteger();
                }
            }
            return -1;
        }

        public static bool IsElbow(this Family family)
        {
            // IsElbow, IsFlange, IsTee and IsReducer compare the part type with fixed codes. A
            // null family fails the first check, and -1 matches none of the codes.
            return family != null && family.GetPartType() == 5;
        }

        public static bool IsFlange(this Family family)
        {
            return family != null && family.GetPartType() == 32;
        }

        public static bool IsTee(this Family family)
        {
            return family != null && family.GetPartType() == 6;
        }

        public static bool IsReducer(this Family family)
        {
            return family != null && family.GetPartType() == 7;
        }

        public static bool IsBeam(this Family family)
        {
            // IsBeam and IsColumn compare the hash code of the first symbol's category with fixed
            // constants, so a family without symbols is neither.
            if (family != null)
            {
                FamilySymbol symbol = family.GetFamilySymbol(0);
                if (symbol != null)
                {
                    return symbol.Category.GetHashCode() == -2001320;
                }
            }
            return false;
        }

        public static bool IsColumn(this Family family)
        {
            if (family != null)
            {
                FamilySymbol symbol = family.GetFamilySymbol(0);
                if (symbol != null)
                {
                    int hc = symbol.Category.GetHashCode();
                    return hc == -2001330 ||
                           hc == -2000100;
                }
            }
            return false;
        }

        public static Family GetFamily(this FamilyInstance familyInstance)
        {
            // Returns null when the instance, its symbol or the symbol's family is missing.
            if (familyInstance != null && familyInstance.Symbol != null && familyInstance.Symbol.Family != null)
            {
                return familyInstance.Symbol.Family;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the Revit built-in ToString value based on the Description attribute. 
        /// </summary>
        /// <param name="en"></param>
        /// <returns></returns>
        public static string ToDescription(this Enum en)
        {
            // Looks up the member by its name and returns its DescriptionAttribute text, falling
            // back to ToString. A combined flags value such as "A, B" has no member of that name
            // and also falls back.
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].
                    GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }

            return en.ToString();
        }

        /// <summary>
        /// Matches st case-insensitively against each value's ToDescription, in Enum.GetValues
        /// order. With no match it returns the first value rather than null; only an enum without
        /// values yields null.
        /// </summary>
        public static Enum ToEnum(this string st, Type type)
        {
            Enum retValue = null;
            foreach (Enum value in Enum.GetValues(type))
            {
                if (retValue == null)
                {
                    retValue = value;
                }
                if (string.Compare(value.ToDescription(), st, true) == 0)
                {
                    return value;
                }
            }
            return retValue;
        }

        public static double LengthTo(this XYZ value, XYZ toPoint)
        {
            // Euclidean distance from value to toPoint.
            return (toPoint - value).GetLength();
        }


        public static int GetCount(this Autodesk.Revit.UI.Selection.Selection selection)
        {
            return selection.GetElementIds().Count;
        }

        /// <summary>
        /// Gets a list of Elements based on the types of elements in the selection, in the current document.
        /// </summary>
        /// <param name="selection"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static List<Element> GetElements(this Autodesk.Revit.UI.Selection.Selection selection, Document doc)
        {
            // Ids that no longer resolve in doc are skipped, so the list can be shorter than
            // GetCount.
            ICollection<ElementId> elementIds = selection.GetElementIds();
            List<Element> elements = new List<Element>();

            // Convert the list of element Ids to elements
            foreach (ElementId id in elementIds)
            {
                Element elem = doc.GetElementFromDocument(id);
                if (elem != null)
                {
                    elements.Add(elem);
                }
            }
            return elements;
        }

        public static void Add(this Autodesk.Revit.UI.Selection.Selection selection, List<ElementId> ids, Document doc)
        {
            // Replaces the whole selection with ids rather than adding to it; doc is not used.
            selection.SetElementIds(ids);
        }

        public static void Add(this Autodesk.Revit.UI.Selection.Selection selection, Element elem)
        {
            // Wraps the element in a list so that the merging overload below does the work.
            List<Element> elems = new List<Element>();
            elems.Add(elem);

            selection.Add(elems);
        }
        public static void Add(this Autodesk.Revit.UI.Selection.Selection selection, List<Element> elems)
        {
            // Merges into the current selection. Ids already selected are skipped, and the
            // combined set is written back with SetElementIds.
            ICollection<ElementId> ids = selection.GetElementIds();

            foreach (Element e in elems.Where(e => !ids.Contains(e.Id)))
            {
                ids.Add(e.Id);
            }

            selection.SetElementIds(ids);
        }

        public static void ClearSelection(this Autodesk.Revit.UI.Selection.Selection selection)
        {
            // Setting an empty id list deselects everything.
            selection.SetElementIds(new List<ElementId>());
        }
    }
}
