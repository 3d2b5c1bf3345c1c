/*
 * Static helpers for a Revit add-in that works with point-cloud tools. They draw and delete model
 * lines, convert between Revit XYZ and point types used by native point-cloud code (including
 * unmanaged vertex buffers), build version-suffixed unique names, and load families from a bundled
 * project. They also format lengths, resolve install and library paths, walk connected elements,
 * and solve small plane and line geometry problems. Many methods start and commit their own
 * Transaction or SafeTransaction, so each call changes the document as a separate committed step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.UI;
using CloudWorxCpp;
using CloudWorxCpp.Net;
using CloudWorx.UIDialog;
using CloudWorxCpp.Net.Interface;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using SelviZa.CloudWorx.Interface;
using Plane = Autodesk.Revit.DB.Plane;
using Transaction = Autodesk.Revit.DB.Transaction;
using Transform = Autodesk.Revit.DB.Transform;

namespace CloudWorx
{
    public static class Util
    {
        /// <summary>
        /// Passed to CopyElements in LoadDefaultFamily. When copied types clash by name with types
        /// already in the target document, the existing destination types are kept and used.
        /// </summary>
        public class DuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
        {
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }

        /// <summary>
        /// Returns the first element of the given class and category whose Name equals targetName
        /// with case-sensitive string equality, or null when none matches.
        /// </summary>
        public static Element FindElementByName(Document doc, Type targetType, BuiltInCategory targetCategory, string targetName) =>
            new FilteredElementCollector(doc)
                .OfClass(targetType)
                .OfCategory(targetCategory)
                .FirstOrDefault(e => e.Name.Equals(targetName));

        /// <summary>
        /// Draws one model line from p1 to p2. The line needs a sketch plane that contains it, so
        /// the plane normal is the cross product of the two position vectors. That normal is
        /// perpendicular to both points seen from the world origin, so the plane holds the origin,
        /// p1, p2 and their midpoint. Example: p1 (1,0,0) and p2 (0,1,0) give normal (0,0,1)
        /// through (0.5,0.5,0).
        /// </summary>
        public static void CreateLine(this Document document, XYZ p1, XYZ p2)
        {
            var v3 = p1 - XYZ.Zero;
            var v4 = p2 - XYZ.Zero;
            // A point at the world origin would make the cross product zero. Basis Z replaces it,
            // giving a normal perpendicular to Z and to the other point, and that plane still
            // passes through the origin point.
            if (v3.IsZeroLength())
            {
                v3 = XYZ.BasisZ;
            }
            if (v4.IsZeroLength())
            {
                v4 = XYZ.BasisZ;
            }
            var normal = v3.CrossProduct(v4);
            var origin = (p2 + p1) * 0.5;

            var geomLine = Line.CreateBound(p1, p2);
            var plane = Plane.CreateByNormalAndOrigin(normal, origin);
            var sketchPlane = SketchPlane.Create(document, plane);

            // Create the line
            document.Create.NewModelCurve(geomLine, sketchPlane);
        }

        public static Plane CreatePlane(this Document document, XYZ origin, XYZ normal)
        {
            // Create the plane
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// Joins consecutive vertices with model lines inside one transaction. A list of n points
        /// gives n-1 segments, and a list with fewer than two points commits an empty transaction.
        /// </summary>
        public static void DrawLines(this Document document, IList<XYZ> vertices)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Model lines drawing");
                var failureHandlingOptions = transaction.GetFailureHandlingOptions();
                // The preprocessor from FitOverlapFailuresPreprocessor is attached before any line
                // is created, so failures raised by the new curves go through it at commit.
                failureHandlingOptions.SetFailuresPreprocessor(new FitOverlapFailuresPreprocessor());
                transaction.SetFailureHandlingOptions(failureHandlingOptions);

                for (int i = 0; i < vertices.Count - 1; i++)
                {
                    var p1 = vertices[i];
                    var p2 = vertices[i + 1];

                    // Any exception from a single segment is swallowed, so one bad segment does
                    // not stop the remaining segments or the commit.
                    try
                    {
                        CreateLine(document, p1, p2);
                    }
                    catch (Exception)
                    {

                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Deletes the given curves in one SafeTransaction. IsValidObject skips curves whose
        /// elements no longer exist, for example because an earlier call already deleted them.
        /// </summary>
        public static void DeletePolyline(this Document document, IEnumerable<ModelCurve> modelLines)
        {
            using (var transaction = new SafeTransaction(document, "Delete pline"))
            {
                transaction.Start();

                foreach (var modelLine in modelLines)
                {
                    if (modelLine.IsValidObject)
                    {
                        document.Delete(modelLine.Id);
                    }
                }

                transaction.Commit();
            }
        }

        public static PNT3D ToPNT3D(this XYZ point) => new PNT3D(point.X, point.Y, point.Z);

        public static XYZ ToXYZ(this PNT3D point) => new XYZ(point.x, point.y, point.z);

        public static XYZ ToXYZ(this Point3D point) => new XYZ(point.X, point.Y, point.Z);

        /// <summary>
        /// Converts the point to Point3D, applies the quaternion multiplication operator from the
        /// linear algebra library, and converts the result back to XYZ.
        /// </summary>
        public static XYZ ApplyQuaternion(this Quaternion quaternion, XYZ point) => (quaternion * new Point3D(point.X, point.Y, point.Z)).ToXYZ();

        /// <summary>
        /// Reads verticesCount points stored as interleaved x, y, z doubles in unmanaged memory.
        /// Example: a count of 2 copies 6 doubles, and the points are built from indices 0-2 and
        /// 3-5. The buffer must hold at least 3 * verticesCount doubles.
        /// </summary>
        public static PNT3D[] GetPNT3Ds(this IntPtr verticesPointer, int verticesCount)
        {
            var length = verticesCount * 3;
            var values = new double[length];
            Marshal.Copy(verticesPointer, values, 0, length);

            var vertices = new PNT3D[verticesCount];
            var index = 0;

            for (var i = 0; i < verticesCount; i++)
            {
                vertices[i] = new PNT3D(values[index], values[index + 1], values[index + 2]);
                index += 3;
            }

            return vertices;
        }

        /// <summary>
        /// Same interleaved x, y, z read as GetPNT3Ds, producing CwDouble3D values for the
        /// CloudWorx API instead.
        /// </summary>
        public static CwDouble3D[] GetCwDouble3Ds(this IntPtr verticesPointer, int verticesCount)
        {
            var length = verticesCount * 3;
            var values = new double[length];
            Marshal.Copy(verticesPointer, values, 0, length);

            var vertices = new CwDouble3D[verticesCount];
            var index = 0;

            for (var i = 0; i < verticesCount; i++)
            {
                vertices[i] = new CwDouble3D(values[index], values[index + 1], values[index + 2]);
                index += 3;
            }

            return vertices;
        }

        /// <summary>
        /// Hides a single element in the view inside its own transaction. UnhideElement below
        /// undoes it the same way.
        /// </summary>
        public static void HideElement(this View view, Document document, ElementId elementId)
        {
            using (var t = new Transaction(document, "Element hiding"))
            {
                t.Start();
                view.HideElements(new List<ElementId> { elementId });
                t.Commit();
            }
        }

        public static void UnhideElement(this View view, Document document, ElementId elementId)
        {
            using (var t = new Transaction(document, "Element unhiding"))
            {
                t.Start();
                view.UnhideElements(new List<ElementId> { elementId });
                t.Commit();
            }
        }

        /// <summary>
        /// Maps a flange type to its catalog folder name. Any type other than blind or necked
        /// throws DirectoryNotFoundException with both the name and the numeric value of the enum.
        /// </summary>
        public static string GetFlangeFolderName(this FlangeType flangeType) =>
            flangeType switch
            {
                FlangeType.FlangeBlind => "Flange - Blind",
                FlangeType.FlangeNecked => "Flange - Necked",
                _ => throw new DirectoryNotFoundException($"Not found directory for flange type = {flangeType} ({(int)flangeType})")
            };

        /// <summary>
        /// Builds the path catalog root, then the flange folder, then the standard. It throws
        /// through GetFlangeFolderName for unsupported flange types.
        /// </summary>
        public static string GetFlangeCatalogFilePath(this FlangeType flangeType, string standard)
        {
            string pathToCatalog = CwApi.GetCatalogPath();
            string flangeFolderName = flangeType.GetFlangeFolderName();

            return Path.Combine(pathToCatalog, flangeFolderName, standard);
        }

        public static Level GetLevel(this Document document, ElementId elementId) => document.GetElement(elementId) as Level;

        /// <summary>
        /// Chooses the family name used for a flange type. A necked flange whose section reports a
        /// "Raised Face" value below float.Epsilon gets the flat-face family. A missing parameter
        /// gives null, the lifted comparison is then false, and the plain necked family is used.
        /// </summary>
        public static string GetFamilyName(this FlangeType flangeType, SteelSectionModel section = null)
        {
            switch (flangeType)
            {
                case FlangeType.FlangeBlind: return "COE_Flange";
                case FlangeType.FlangeNecked:
                    if (section != null)
                    {
                        double? raisedFace = section.GetByName("Raised Face")?.GetValue();
                        double tolerance = float.Epsilon;

                        if (raisedFace < tolerance)
                        {
                            return "COE_NeckFlange_FlatFace";
                        }
                    }

                    return "COE_NeckFlange";
                // Only blind and necked flanges have family names. Other values throw.
                default: throw new NotImplementedException($"Do not have family name for flange type = {flangeType}");
            }
        }

        /// <summary>
        /// Chech is element with the same type exist in document
        /// If elememnt exist baseName will be extended with version number
        /// </summary>
        /// <param name="document"></param>
        /// <param name="baseName"> Base element name </param>
        /// <returns></returns>
        public static string CreateUniqueName(this Document document, BuiltInCategory targetCategory, string baseName)
        {
            // Delegates to the overload that searches FamilySymbol elements of the category.
            Type typeOfFamilySymbol = typeof(FamilySymbol);
            return CreateUniqueName(document, targetCategory, baseName, typeOfFamilySymbol);
        }

        /// <summary>
        /// The document, category and type arguments are not used here. Only the names of
        /// existingElements are compared, with the "Version" suffix format.
        /// </summary>
        public static string CreateUniqueName(this Document document, BuiltInCategory targetCategory, string baseName, Type type, IEnumerable<Element> existingElements)
        {
            return CreateUniqueName(existingElements.Select(e => e.Name), baseName, "Version");
        }

        public static string CreateUniqueName(string baseName, IEnumerable<Element> existingElements)
        {
            // An existing "Version N" suffix is stripped from baseName first, so numbering
            // restarts from the bare name.
            GetNameWithoutVersion(ref baseName);
            return CreateUniqueName(existingElements.Select(e => e.Name), baseName, "Version");
        }

        /// <summary>
        /// Check all elements of specific  type and its names 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="baseName"> Base element name </param>
        /// <param name="type"> Element type </param>
        /// <returns></returns>
        public static string CreateUniqueName(this Document document, BuiltInCategory targetCategory, string baseName, Type type)
        {
            Element item;
            // The version starts from the parsed suffix, or 2 when there is none. It is
            // incremented before the first candidate is tried, so a clash on "Pipe" tries "Pipe
            // Version 3" first, and a clash on "Pipe Version 3" tries "Pipe Version 4".
            int version = GetNameWithoutVersion(ref baseName);
            string name = baseName;

            item = FindElementByName(document, type, targetCategory, name);

            if (item == null)
                return name;

            do
            {
                version++;
            }
            while ((item = FindElementByName(document, type, targetCategory, GetName(baseName, version))) != null);

            name = GetName(baseName, version);
            return name;
        }

        /// <summary>
        /// Compure name
        /// </summary>
        /// <param name="baseName"> Base element name</param>
        /// <param name="version"> Element version</param>
        /// <returns></returns>
        private static string GetName(string baseName, int version) => $"{baseName} Version {version}";

        /// <summary>
        /// Compare names
        /// </summary>
        /// <param name="existingNames"> list of names </param>
        /// <param name="baseName"> base name </param>
        /// <param name="numberText"> name of version; like 'Version'</param>
        /// <returns>Unique name for elements</returns>
        public static string CreateUniqueName(this IEnumerable<string> existingNames, string baseName, string numberText = null)
        {
            numberText = string.IsNullOrWhiteSpace(numberText) ? "" : numberText + " ";
            int version = 1;
            string name = baseName;
            // The local function captures the adjusted numberText, so the separator is already
            // included when it is not blank.
            string GetName(int version) => $"{baseName} {numberText}{version}";

            if (existingNames.Contains(name))
            {
                do
                {
                    version++;
                }
                while (existingNames.Contains(GetName(version)));

                name = GetName(version);
            }

            return name;
        }

        /// <summary>
        /// Returns number of file version and removes it from file name
        /// </summary>
        /// <param name="baseName"> file name </param>
        /// <returns></returns>
        public static int GetNameWithoutVersion(ref string baseName)
        {
            string[] baseNameParts = baseName.Split(' ');
            int version = 2;

            if (baseNameParts.Length >= 2 && baseNameParts[baseNameParts.Length - 2] == "Version")
            {
                if (int.TryParse(baseNameParts[baseNameParts.Length - 1], out int tempVersion))
                {
                    version = tempVersion;
                    var index = baseName.LastIndexOf("Version");
                    // LastIndexOf finds the suffix's "Version", and index - 1 also drops the
                    // separating space.
                    baseName = baseName.Substring(0, index - 1);
                }
            }

            return version;
        }

        /// <summary>
        /// Asks the user to pick count points on the point cloud, one per prompt, so prompts must
        /// hold at least count entries. Each pick is converted with ConvertToDocumentBasis. A
        /// cancelled pick (null) throws and discards any points already picked.
        /// </summary>
        public static CwDouble3D[] GetSeeds(this Document document, UIDocument uiDocument, int count, params string[] prompts)
        {
            var vertices = new CwDouble3D[count];

            for (int i = 0; i < count; i++)
            {
                var seed = PickTool.PickPointCloud(uiDocument, prompts[i], false);

                if (seed == null)
                {
                    throw new InvalidOperationException("Point picking aborted.");
                }

                var point = ConvertToDocumentBasis.FromXYZPoint(document, seed);

                vertices[i] = point;
            }

            return vertices;
        }

        /// <summary>
        /// Single-point form of GetSeeds, using one prompt.
        /// </summary>
        public static CwDouble3D GetSeed(this Document document, UIDocument uiDocument, string prompt) => GetSeeds(document, uiDocument, 1, prompt)[0];

        /// <summary>
        /// Convert CwDouble3D to PNT3D
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static PNT3D ToPnt3D(this CwDouble3D p) => new PNT3D(p.X, p.Y, p.Z);

        /// <summary>
        /// Convert CwDouble3D to XYZ
        /// </summary>
        public static XYZ ToXYZ(this CwDouble3D p) => new XYZ(p.X, p.Y, p.Z);

        /// <summary>
        /// Copies every symbol of one family of the category from the bundled
        /// LoadSystemFamilies.rvt into the document. Without a predicate the first family found is
        /// used. With one, First throws if no family satisfies it. Name clashes keep the document's
        /// existing types, and RefreshDoc runs only after the transaction has committed.
        /// </summary>
        public static void LoadDefaultFamily(this Document document, BuiltInCategory category, Func<Document, Family, bool> predicate = null)
        {
            using (SafeTransaction t = new SafeTransaction(document, $"FamilySymbol of category {category} importing"))
            {
                t.Start();
                string pathToRevitFile = GetDefaultFamiliesRfaPath();
                using (Document importDoc = document.Application.OpenDocumentFile(pathToRevitFile))
                {
                    var families = importDoc.GetCategoryFamilies(category);
                    // An empty category is reported as an exception before any copy, so the
                    // transaction is never committed.
                    if (families.Count == 0)
                        throw new Exception($"There is no Families of BuiltInCategory = {category}");
                    var family = predicate == null ? families.First() : families.First(family => predicate.Invoke(importDoc, family));


                    var ids = importDoc
                        .GetFamilySymbols(family)
                        .Select(v => v.Id)
                        .ToList();

                    CopyPasteOptions copyOptions = new CopyPasteOptions();
                    var handler = new DuplicateTypeNamesHandler();
                    copyOptions.SetDuplicateTypeNamesHandler(handler);

                    ElementTransformUtils.CopyElements(importDoc, ids, document, Transform.Identity, copyOptions);
                }
                t.Commit();
            }

            CloudWorxProj.RefreshDoc();
        }

        /// <summary>
        /// The bundled project file is expected beside the executing assembly.
        /// </summary>
        public static string GetDefaultFamiliesRfaPath()
        {
            var pathToInstallFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(pathToInstallFolder, "LoadSystemFamilies.rvt");
        }

        /// <summary>
        /// Returns the item right after the first item equal to element. Returns default(T) when
        /// element is absent or is the last item. Equals is called on each item, so a null item in
        /// the sequence throws.
        /// </summary>
        public static T NextTo<T>(this IEnumerable<T> items, T element)
        {
            var value = false;
            foreach (var i in items)
            {
                if (value)
                    return i;
                else if (i.Equals(element))
                    value = true;
            }
            return default(T);
        }

        /// <summary>
        /// Returns the item right before the first match. Example: for [a, b, c], PreviousTo(a)
        /// gives default(T), PreviousTo(c) gives b, and an absent element gives c, the last item
        /// seen.
        /// </summary>
        public static T PreviousTo<T>(this IEnumerable<T> items, T element)
        {
            T previousItem = default(T);
            foreach (var i in items)
            {
                if (i.Equals(element))
                    return previousItem;
                previousItem = i;
            }
            return previousItem;
        }

        /// <summary>
        /// Distance from point to each entry, in the same order as points.
        /// </summary>
        public static List<double> GetDistances(List<PNT2D> points, PNT2D point)
        {
            return points.Select(currentPoint => Math.Abs((point - currentPoint).Length)).ToList();
        }

        /// <summary>
        /// Scans every FamilySymbol in the document and keeps those whose Family has the same Id as
        /// family.
        /// </summary>
        public static List<FamilySymbol> GetFamilySymbols(this Document document, Family family)
        {
            return new FilteredElementCollector(document)
                        .OfClass(typeof(FamilySymbol))
                        .ToElements()
                        .Cast<FamilySymbol>()
                        .Where(familySymbol => familySymbol.Family.Id == family.Id)
                        .ToList();
        }

        /// <summary>
        /// Getting most similar rectangle by square and ratio between x and y.
        /// </summary>
        /// <param name="rectangles">All available rectangles</param>
        /// <param name="original">Original values</param>
        /// <param name="ratioFault">Fault in ratio</param>
        /// <returns></returns>
        public static PNT2D GetMostSimilarRectangle(List<PNT2D> rectangles, PNT2D original, double ratioFault = 0.05)
        {
            double ratio = original.x / original.y;
            IEnumerable<PNT2D> rectsByRatios = rectangles.Where(rectangle =>
            {
                double currentRatio = rectangle.x / rectangle.y;
                return Math.Abs(1 - currentRatio / ratio) <= ratioFault;
            });

            double square = original.x * original.y;
            return rectsByRatios.GetMin(rectangle =>
            {
                double currentSquare = rectangle.x * rectangle.y;
                return Math.Abs(square - currentSquare);
            });
        }

        /// <summary>
        /// Get minimal element in collection by predicate param in every element.
        /// Attantion, method do not review NaN.
        /// </summary>
        /// <typeparam name="T"> Type of items </typeparam>
        /// <param name="items">Sequence of items</param>
        /// <param name="predicate"> Comparing predicate</param>
        /// <returns></returns>
        public static T GetMin<T>(this IEnumerable<T> items, Func<T, double> predicate)
        {
            T minItem = default;
            double minValue = double.MaxValue;
            foreach (var item in items)
            {
                double itemValue = predicate(item);
                if (itemValue < minValue)
                {
                    minItem = item;
                    minValue = itemValue;
                }
            }

            return minItem;
        }

        /// <summary>
        /// Get all Family of specific <see cref="BuiltInCategory"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static List<Family> GetCategoryFamilies(this Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document)
                  .OfClass(typeof(Family))
                  .ToElements()
                  .Cast<Family>()
                  .Where(family => family.FamilyCategory.Id.Value == (long)category)
                  .ToList();
        }

        /// <summary>
        /// Get all FamilySymbol elements of specific <see cref="BuiltInCategory"/>
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static List<FamilySymbol> GetCategoryFamilySymbols(this Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document)
                  .OfClass(typeof(FamilySymbol))
                  .OfCategory(category)
                  .Cast<FamilySymbol>()
                  .ToList();
        }

        /// <summary>
        /// Prepares name for specific object
        /// </summary>
        /// <param name="objectWidth"></param>
        /// <param name="objectHeight"></param>
        /// <returns>Some name</returns>
        public static string GetFamilySymbolNameToSize(this Document document, BuiltInCategory targetCategory, double objectWidth, double objectHeight)
        {
            bool imperial = document.DisplayUnitSystem == DisplayUnit.IMPERIAL;
            ForgeTypeId desired = imperial ? UnitTypeId.FractionalInches : UnitTypeId.Millimeters;

            string width = GetFormatedLength(objectWidth, desired, imperial, false);
            string height = GetFormatedLength(objectHeight, desired, imperial, true);

            var name = $"{width} x {height}";

            return CreateUniqueName(document, targetCategory, name);
        }

        /// <summary>
        /// Converts a value in Revit's internal feet to the desired unit and rounds it to decimals
        /// places. Imperial output always ends with an inch mark. Metric output gets "mm" only when
        /// suffix is true.
        /// </summary>
        public static string GetFormatedLength(double value, ForgeTypeId desired, bool imperial, bool suffix, int decimals = 1)
        {
            var currentUnit = UnitTypeId.FeetFractionalInches;

            double newValue = UnitUtils.Convert(value, currentUnit, desired);

            newValue = Math.Round(newValue, decimals);

            if (imperial)
            {
                return newValue.ToString() + "\"";
            }
            else if (suffix == true)
                return newValue.ToString() + "mm";
            else
                return newValue.ToString();
        }

        /// <summary>
        /// Formats a length value using the document's unit settings. forEditing is passed through
        /// to UnitFormatUtils.
        /// </summary>
        public static string GetFormatedLength(this Units units, double value, bool forEditing = false)
        {
            return UnitFormatUtils.Format(units, SpecTypeId.Length, value, forEditing);
        }

        public static FormatOptions GetLengthFormatOptions(Document document)
        {
            return GetLengthFormatOptions(document.GetUnits());
        }

        public static FormatOptions GetLengthFormatOptions(Units units)
        {
            return units.GetFormatOptions(SpecTypeId.Length);
        }

        public static ForgeTypeId GetLengthDisplayUnit(Units units)
        {
            return GetLengthFormatOptions(units).GetUnitTypeId();
        }

        /// <summary>
        /// Scans all insulation and lining elements in the mep curve's document and returns the
        /// first one hosted by the curve, or null. A null curve throws ArgumentNullException.
        /// </summary>
        public static InsulationLiningBase GetMepCurveInsulation(this MEPCurve mepCurve)
        {
            if (mepCurve == null)
                throw new ArgumentNullException("MepCurve");

            List<InsulationLiningBase> insulationList =
                new FilteredElementCollector(mepCurve.Document)
                    .OfClass(typeof(InsulationLiningBase))
                    .ToElements()
                    .Cast<InsulationLiningBase>()
                    .ToList();

            foreach (InsulationLiningBase item in insulationList)
            {
                if (item.HostElementId == mepCurve.Id)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Runs the action inside a started transaction and returns the status reported by Commit.
        /// </summary>
        [Obsolete("Use SafeTransaction and this.Execute for Transactions")]
        public static TransactionStatus DoTransaction(this Document document, string transactionName, Action action)
        {
            TransactionStatus res;
            using (Transaction t = new Transaction(document, transactionName))
            {
                t.Start();
                action.Invoke();
                res = t.Commit();
            }
            return res;
        }

        [Obsolete("Use SafeTransaction and this.Execute for Transactions")]
        public static void DoTransaction(this Document document, string transactionName, Action<Transaction> action)
        {
            using (Transaction t = new Transaction(document, transactionName))
            {
                t.Start();
                action.Invoke(t);
                t.Commit();
            }
        }

        /// <summary>
        /// Get thickness of wall.
        /// </summary>
        /// <param name="side1">Plane of one wall side.</param>
        /// <param name="side2">Plane of second wall side.</param>
        /// <param name="normal">Normal to first plane of wall. Could be null.</param>
        /// <returns>Thickness of wall.</returns>
        public static double GetWallThickness(XYZ[] side1, XYZ[] side2, XYZ normal = null)
        {
            // p1 is the centroid of the first side's points, obtained by summing them and dividing
            // by the count.
            PNT3D p1 = side1.Aggregate((p1, p2) => p1 + p2).ToPNT3D() / side1.Length; // Get a point on plane 1
            // Without a normal, the second side's points define the plane normal through
            // FittingResultInRevit.GetNormal.
            normal ??= FittingResultInRevit.GetNormal(side2, side2.Length, side2[0]); // If normal isn't given, find normal to second plane of wall.
            // The thickness is the distance from the centroid to its projection onto the plane
            // through the second side's first point, which is the perpendicular distance between
            // the sides.
            return (PNT3D.ProjectPointOnPlane(p1, side2[0].ToPNT3D(), normal.ToPNT3D()) - p1).Length;
        }

        /// <summary>
        /// Removes the last point if it is equal to the first one
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        public static XYZ[] VerifyFirstPointUnique(XYZ[] vertices)
        {
            //It could ruin the flat fitting if the first point is equal to the last point
            if ((vertices[0] - vertices[vertices.Length - 1]).IsZeroLength())
            {
                XYZ[] temp = vertices;
                vertices = new XYZ[vertices.Length - 1];
                Array.Copy(temp, 0, vertices, 0, temp.Length - 1);
            }
            return vertices;
        }

        /// <summary>
        /// Convert IntPtr to Point array.
        /// </summary>
        /// <param name="nVertex">Number of points</param>
        /// <param name="pVertices">Pointer to first element of points sequence in unsafe memory.</param>
        /// <returns>Point array.</returns>
        public static unsafe CwDouble3D[] GetPoints(int nVertex, ref IntPtr pVertices)
        {
            CwDouble3D[] hC = new CwDouble3D[nVertex];

            CwDouble3D* hptrV = (CwDouble3D*)pVertices.ToPointer();

            for (int i = 0; i < nVertex; i++)
            {
                hC[i] = hptrV[i];
            }

            return hC;
        }

        /// <summary>
        /// Returns true when the document has at least one Level. The local named empty holds that
        /// result. With no levels, it shows a message asking the user to create one and returns
        /// false.
        /// </summary>
        public static bool GetLevels(this Document document, out List<Level> levels)
        {
            levels = document.GetElements<Level>();
            bool empty = levels.Any();
            if (!empty)
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.CreateLevelFirst));
            }
            return empty;
        }

        /// <summary>
        /// Compares the pick type with localized resource strings. Anything that is neither the box
        /// nor the polygon string maps to Circle.
        /// </summary>
        public static FenceToolState GetFenceType(string picktype)
        {
            if (picktype == ResManager.GetString(Properties.Resources.PickTypeBox))
                return FenceToolState.Rectangle;
            if (picktype == ResManager.GetString(Properties.Resources.PickTypePolygon))
                return FenceToolState.Polygon;
            return FenceToolState.Circle;
        }

        public static string PathToInstallFolder
        {
            get
            {
                // Path.Combine with a single argument returns it unchanged, so this is the folder
                // of the assembly defining Util.
                var location = Path.GetDirectoryName(typeof(Util).Assembly.Location);
                return Path.Combine(location);
            }
        }

        /// <summary>
        /// Uses the value of the first entry in the application's library path map. First throws
        /// when the map is empty.
        /// </summary>
        public static string GetPathToLibraryFolder(this Document document)
        {
            var paths = document.Application.GetLibraryPaths();
            return paths.First().Value;
        }

        /// <summary>
        /// Climbs parent folders from the first library path until one is named "Libraries". It
        /// then appends localPath under "English/US" when the document's display units are metric,
        /// and under "English-Imperial" otherwise.
        /// </summary>
        public static string GetPathToLibraryFile(this Document document, string localPath)
        {
            bool isMM = document.DisplayUnitSystem == DisplayUnit.METRIC;

            var path = GetPathToLibraryFolder(document);
            if (new DirectoryInfo(path).Name != "Libraries")
            {
                while (new DirectoryInfo(path).Name != "Libraries")
                {
                    path = Path.GetDirectoryName(path);
                }
            }
            var pathToBuiltInContent = Path.Combine(path, "English", "US");
            var pathToMMContent = Path.Combine(path, "English-Imperial");

            return isMM ? Path.Combine(pathToBuiltInContent, localPath) : Path.Combine(pathToMMContent, localPath);
        }

        /// <summary>
        /// Prefers insulation over duct lining for the same host: OrderBy on a bool puts false, the
        /// non-lining elements, first.
        /// </summary>
        public static InsulationLiningBase GetElementInsulation(this Element element, Document document)
        {
            return document
                .GetElements<InsulationLiningBase>()
                .Where(v => v.HostElementId == element.Id)
                .OrderBy(v => v is Autodesk.Revit.DB.Mechanical.DuctLining)
                .FirstOrDefault();
        }

        /// <summary>
        /// Looks up the family by exact name among the document's families of the category, and
        /// loads it from pathToRfa in its own transaction only when absent. SingleOrDefault throws
        /// if more than one family has that name.
        /// </summary>
        public static void EnsureFamilyImported(this Document _document, string familyName, string pathToRfa, out Family family, BuiltInCategory category = BuiltInCategory.INVALID)
        {
            var availableNestedFamiles = _document.GetFamilies(category).Cast<Family>().ToList();
            family = availableNestedFamiles.SingleOrDefault(f => f.Name == familyName);

            if (family != null)
                return;

            var loadOptions = new OverwriteParameterLoadOptions(true, true);

            using (Transaction tLoadFamily = new Transaction(_document, $"Family {familyName} loading"))
            {
                tLoadFamily.Start();
                _document.LoadFamily(pathToRfa, loadOptions, out family);
                tLoadFamily.Commit();
            }
        }

        public static List<T> GetElements<T>(this Document document) where T : Element
        {
            return new FilteredElementCollector(document)
                    .OfClass(typeof(T))
                    .ToElements()
                    .Cast<T>()
                    .ToList();
        }

        /// <summary>
        /// Breadth-first walk from the selected element. For each dequeued id, it moves up to the
        /// outermost host and collects elements joined at the curve ends. It also collects elements
        /// that generate faces of its solids. The returned ids are those of the elements actually
        /// visited, which are hosts rather than the hosted instances themselves.
        /// </summary>
        public static List<ElementId> GetConnectedElements(Element selectedElement, UIDocument uiDocument)
        {
            var seenElements = new HashSet<ElementId>();
            var checkedElements = new HashSet<ElementId>();
            var elementsToCheck = new Queue<ElementId>();

            elementsToCheck.Enqueue(selectedElement.Id);

            while (elementsToCheck.Count > 0)
            {
                var currentElementId = elementsToCheck.Dequeue();
                // An id is marked only when dequeued, so the same id can sit in the queue more
                // than once until it is processed.
                checkedElements.Add(currentElementId);

                var currentElement = uiDocument.Document.GetElement(currentElementId);
                while (currentElement is FamilyInstance famInst && famInst.Host != null)
                {
                    currentElement = famInst.Host;
                }

                if (currentElement.Location is LocationCurve locationCurve)
                {
                    // Join indices are probed from 0 up to at most 4. The first index that throws
                    // ends the probing for this curve.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            var connectedElementsOnParticularJoin = locationCurve.get_ElementsAtJoin(i);
                            foreach (Element connectedElement in connectedElementsOnParticularJoin)
                            {
                                CheckAndEnqueue(checkedElements, elementsToCheck, connectedElement.Id);
                            }
                        }
                        catch //end-of-line cases
                        {
                            break;
                        }
                    }
                }

                var elementGeometry = currentElement.get_Geometry(new Options());

                seenElements.Add(currentElement.Id);

                foreach (GeometryObject geometryObject in elementGeometry)
                {
                    if (geometryObject is Solid solid)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            foreach (var generatingElementId in currentElement.GetGeneratingElementIds(face))
                            {
                                CheckAndEnqueue(checkedElements, elementsToCheck, generatingElementId);
                            }
                        }
                    }
                }
            }

            return seenElements.ToList();
        }

        /// <summary>
        /// Skips ids that have already been processed. Ids still waiting in the queue are not
        /// checked.
        /// </summary>
        private static void CheckAndEnqueue(HashSet<ElementId> checkedElements, Queue<ElementId> elementsToCheck, ElementId elementId)
        {
            if (checkedElements.Contains(elementId))
                return;

            elementsToCheck.Enqueue(elementId);
        }

        /// <summary>
        /// Reads the planar face's normal from the referenced geometry. For a family instance, it
        /// maps the normal through the instance's total transform so it is expressed in model
        /// coordinates.
        /// </summary>
        public static XYZ GetNormalOrientation(this Reference faceReference, Element element, UIDocument uiDocument)
        {
            var normal = (uiDocument.Document.GetElement(faceReference).GetGeometryObjectFromReference(faceReference) as PlanarFace).Normal();
            if (element is FamilyInstance familyInstance)
            {
                normal = familyInstance.GetTotalTransform().OfVector(normal);
            }
            return normal;
        }

        public static XYZ SetX(this XYZ point, double x)
        {
            return new XYZ(x, point.Y, point.Z);
        }

        public static XYZ SetY(this XYZ point, double y)
        {
            return new XYZ(point.X, y, point.Z);
        }

        public static XYZ SetZ(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        public static (XYZ p1, XYZ p2) GetLinesNearestPoints(XYZ origin1, XYZ direction1, XYZ origin2, XYZ direction2)
        {
            var commonNormal = direction1.CrossProduct(direction2).Normalize();
            var normal1 = direction1.CrossProduct(commonNormal).Normalize();
            var normal2 = direction2.CrossProduct(commonNormal).Normalize();

            var p1 = origin1 + ((origin2 - origin1).DotProduct(normal2) / direction1.DotProduct(normal2)) * direction1;
            var p2 = origin2 + ((origin1 - origin2).DotProduct(normal1) / direction2.DotProduct(normal1)) * direction2;

            return (p1, p2);
        }

        /// <summary>
        /// The absolute dot product folds opposite directions together, so for unit normals the
        /// result lies between 0 and π/2. Parallel or opposite normals give 0, and perpendicular
        /// ones give π/2.
        /// </summary>
        public static double GetAbsoluteAngle(XYZ normal1, XYZ normal2)
        {
            var dotProduct = Math.Abs(normal1.DotProduct(normal2));
            return Math.Acos(dotProduct);
        }

        /// <summary>
        /// Returns the plane as a·x + b·y + c·z + h = 0 with h = -normal·origin. Example: normal
        /// (0,0,1) through (0,0,5) gives h = -5, that is z - 5 = 0.
        /// </summary>
        public static (double x, double y, double z, double h) GetPlaneEquation(XYZ origin, XYZ normal)
        {
            var h = -(normal.X * origin.X + normal.Y * origin.Y + normal.Z * origin.Z);
            return (normal.X, normal.Y, normal.Z, h);
        }

        /// <summary>
        /// Solves the three plane equations with Cramer's rule. Each coordinate is the determinant
        /// with that column replaced by -h, divided by the main determinant. Example: planes x=1,
        /// y=2, z=3 with axis normals give det 1 and the point (1,2,3).
        /// </summary>
        public static bool GetPlanesIntersectionPoint(XYZ origin1, XYZ normal1, XYZ origin2, XYZ normal2, XYZ origin3, XYZ normal3, out XYZ intersectionPoint)
        {
            intersectionPoint = XYZ.Zero;

            var (a1, b1, c1, h1) = GetPlaneEquation(origin1, normal1);
            var (a2, b2, c2, h2) = GetPlaneEquation(origin2, normal2);
            var (a3, b3, c3, h3) = GetPlaneEquation(origin3, normal3);

            var det = GetDeterminant(a1, b1, c1, a2, b2, c2, a3, b3, c3);

            // A near-zero determinant means at least two planes are parallel or the three share a
            // line. The method then returns false and leaves the point at zero.
            if (Math.Abs(det) < 1E-6)
            {
                return false;
            }

            double detX = GetDeterminant(-h1, b1, c1, -h2, b2, c2, -h3, b3, c3);
            double detY = GetDeterminant(a1, -h1, c1, a2, -h2, c2, a3, -h3, c3);
            double detZ = GetDeterminant(a1, b1, -h1, a2, b2, -h2, a3, b3, -h3);

            intersectionPoint = new XYZ(detX / det, detY / det, detZ / det);
            return true;
        }

        /// <summary>
        /// Row-major 3×3 determinant written out as the six-term expansion along the first row.
        /// </summary>
        public static double GetDeterminant(
            double a11, double a12, double a13,
            double a21, double a22, double a23,
            double a31, double a32, double a33)
        {
            return a11 * a22 * a33 - a11 * a23 * a32 - a12 * a21 * a33 + a12 * a23 * a31 + a13 * a21 * a32 - a13 * a22 * a31;
        }
    }
}
