/*
 * Carries a steel framing member between the model and a record of section data. On export,
 * SetEntity reads a native beam's end points, local frame, pose and section sizes when its type
 * appears in a steel library, and otherwise exports faces. On import, Import reads points, pose,
 * section name, sizes and optional camber values. GetSteelSectionFamilySymbol then finds or loads
 * the COE_ family and picks, duplicates or fills a type. CreateEntity places the beam, sets its
 * cross-section rotation and bends it into an arc when cambered. Errors land in Error instead of
 * being thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using SelviZa.LinearAlgebra;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
    public class StdShapeExtrusionModel : GeometryModel
    {
        #region Fields

        private string _fileName;
        /// <summary>
        /// Cosine limit between the member direction and the vertical: below it, negative values
        /// included, a cambered member gets an extra quarter turn; 0.2 is about 78° from vertical.
        /// </summary>
        private const double angleTolerance = 0.2;

        #endregion

        #region Properties

        public FamilyInstance Beam { get; set; }

        public bool IsExtrusion { get; set; }

        public Point3D CoeStartPoint { get; set; }

        public Point3D CoeEndPoint { get; set; }

        public Quaternion CoePose { get; set; }

        public string CoeSectionShape { get; set; }

        public string CoeSection { get; set; }

        public string CoeCountry { get; set; }

        public string CoeSectionType { get; set; }

        /// <summary>
        /// Member length, the distance from start to end point, rather than a section size.
        /// </summary>
        public double CoeHeight { get; set; }

        public double CoeD { get; set; }

        public double CoeBf { get; set; }

        public double CoeTf { get; set; }

        public double CoeTw { get; set; }

        /// <summary>
        /// Point for right camber direction
        /// </summary>
        public Point3D CoeRightPoint { get; set; }

        /// <summary>
        /// Point for front camber direction which save only distance [m] 
        /// </summary>
        public Point3D CoeFrontPoint { get; set; }

        #endregion

        #region Model specific properties

        private double Length { get; set; }

        private double Rotation { get; set; }

        /// <summary>
        /// CreateEntity shifts both points by the camber offset, so after a cambered import they
        /// differ from the record's points.
        /// </summary>
        public XYZ StartPoint { get; set; }

        public XYZ EndPoint { get; set; }

        private XYZ Ypoint { get; set; }

        private XYZ Zpoint { get; set; }

        /// <summary>
        /// After SetEntity these are unit vectors with ZAxis along the member; after Import XAxis
        /// runs along it and all three are unnormalised differences from StartPoint.
        /// </summary>
        private XYZ XAxis { get; set; }

        private XYZ YAxis { get; set; }

        private XYZ ZAxis { get; set; }

        private double D { get; set; }

        private double Bf { get; set; }

        private double Tf { get; set; }

        private double Tw { get; set; }

        /// <summary>
        /// These stay 0 and false unless the record holds entries 12 and 13; a zero distance means
        /// a straight beam.
        /// </summary>
        private double CamberDistance { get; set; }
        private bool CamberDirection { get; set; }

        #endregion

        #region Constructors

        public StdShapeExtrusionModel()
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Takes the native path only when exportNative is set, the family exists and a steel
        /// library lists the type, which makes fileName and typeName non-empty; otherwise it
        /// exports faces and returns true. Returns false only when the native path finds no
        /// location curve.
        /// </summary>
        public bool SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
        {
            Beam = fi;
            Entity = Beam;
            // Native objects only
            Family family = fi.GetFamily();
            string profileName = string.Empty;
            string typeName = string.Empty;
            string fileName = string.Empty;
            string dirName = string.Empty;
            GetSteelSectionFileAndType(fi.Symbol, out profileName, out dirName, out fileName, out typeName);

            if (exportNative && family != null && !fileName.IsEmpty() && !typeName.IsEmpty())
            {
                IsNative = true;
                var locationCurve = Beam.Location as LocationCurve;
                if (locationCurve != null && locationCurve.Curve != null)
                {
                    StartPoint = locationCurve.Curve.GetStartPoint();
                    EndPoint = locationCurve.Curve.GetLastPoint();
                    ReadParameters(fi.Symbol);

                    // determine XAxis YAxis Zaxis
                    using (SubTransaction subTrans = new SubTransaction(Entity.Document))
                    {
                        subTrans.Start();
                        Entity.MoveElement(Entity.Document, StartPoint);
                        // x axis
                        XYZ orientation = fi.FacingOrientation.Normalize();
                        // z runs from start to end, x = z × facing and y = z × x, giving a
                        // right-handed frame: a beam along +X facing +Y gives x = (0,0,1) and y =
                        // (0,-1,0).
                        XYZ z = (EndPoint - StartPoint).Normalize();
                        XYZ x = z.CrossProduct(orientation).Normalize();
                        XYZ y = z.CrossProduct(x).Normalize();

                        XAxis = x;
                        YAxis = y;
                        ZAxis = z;

                        Ypoint = StartPoint + YAxis; // for camber direction
                        Zpoint = StartPoint + ZAxis; // for camber direction

                        //pose
                        Matrix3x3 matrix3X3 = new Matrix3x3(x.ToVector3D().UnitVector(), y.ToVector3D().UnitVector(), z.ToVector3D().UnitVector());
                        CoePose = new Quaternion(matrix3X3.Transpose());

                        subTrans.RollBack();
                    }

                    CoeStartPoint = StartPoint.ToPoint3D();
                    CoeHeight = StartPoint.LengthTo(EndPoint).ApiToM();
                    CoeD = D.ApiToM();
                    CoeBf = Bf.ApiToM();
                    CoeTf = Tf.ApiToM();
                    CoeTw = Tw.ApiToM();

                    // Thicknesses below 0.001 are replaced by fractions of the section: D = 0.3
                    // gives Tf = 0.024, and Bf = 0.2 gives Tw = 0.012.
                    if (CoeTf < 0.001)
                    {
                        CoeTf = 0.08 * CoeD;
                    }

                    if (CoeTw < 0.001)
                    {
                        CoeTw = 0.06 * CoeBf;
                    }

                    CoeSectionShape = profileName;
                    return true;
                }
            }
            else
            {
                SetFaces(detailLevel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries 0 to 11 of the record are required and entries 12 and 13 are optional; a missing
        /// required entry throws and is caught into Error. The families list is shared across calls
        /// as a cache of loaded families.
        /// </summary>
        public void Import(Document doc, GeometricObj entity, string categoryName, string decimalSeparator, ref List<Element> _families, bool bSkipCatalog = false)
        {
            try
            {
                CoeStartPoint = entity._Parameters[0].ToPoint3D();
                CoeEndPoint = entity._Parameters[1].ToPoint3D();
                CoePose = entity._Parameters[2].ToQuaternion();
                CoeSectionShape = entity._Parameters[3].ToStringValue();
                CoeSection = entity._Parameters[4].ToStringValue();
                // The section is split on ':' into country and type, so "EU:HEA200" gives EU and
                // HEA200, and a string without a colon fills both. An empty section becomes type
                // Custom with no country, which later selects the custom-type branch.
                if (!CoeSection.IsEmpty())
                {
                    CoeCountry = CoeSection.Split(":").FirstOrDefault();
                    CoeSectionType = CoeSection.Split(":").LastOrDefault();
                }
                else
                {
                    CoeCountry = "";
                    CoeSectionType = "Custom";
                }
                CoeHeight = entity._Parameters[5].ToDouble();
                CoeD = entity._Parameters[6].ToDouble();
                CoeBf = entity._Parameters[7].ToDouble();
                CoeTf = entity._Parameters[8].ToDouble();
                CoeTw = entity._Parameters[9].ToDouble();
                CoeRightPoint = entity._Parameters[10].ToPoint3D();
                CoeFrontPoint = entity._Parameters[11].ToPoint3D();

                Length = CoeHeight.MToApi();

                Rotation = CoePose.Angle;
                StartPoint = CoeStartPoint.ToXYZ();
                EndPoint = CoeEndPoint.ToXYZ();

                Ypoint = CoeRightPoint.ToXYZ(); // for reading direction
                Zpoint = CoeFrontPoint.ToXYZ(); // for reading direction

                XAxis = EndPoint - StartPoint;
                YAxis = Ypoint - StartPoint;
                ZAxis = Zpoint - StartPoint;

                D = CoeD.MToApi();
                Bf = CoeBf.MToApi();
                Tf = CoeTf.MToApi();
                Tw = CoeTw.MToApi();

                // Each camber value is read only when the record holds its index.
                CamberDistance = (entity._Parameters.Length > 12) ? entity._Parameters[12].ToDouble() : 0; // Camber distance from start/end points to Arc
                CamberDirection = (entity._Parameters.Length > 13) ? (bool)entity._Parameters[13] : false; // Camber distance direction From XAxis

                // When the lookup finds no symbol it records the failure in Error, and
                // CreateEntity then returns null.
                FamilySymbol steelFamilySymbol = GetSteelSectionFamilySymbol(categoryName, decimalSeparator, CoeSectionShape, CoeSectionType, CoeCountry, ref _families, doc, bSkipCatalog);
                
                SetNotZeroThickness(decimalSeparator, steelFamilySymbol);
                Beam = this.CreateEntity(doc, steelFamilySymbol);
                
                this.Entity = Beam;
            }
            catch (Exception ex)
            {
                Error = string.Format("StdShapeExtrusion: {0}".Translate(), ex.Message);
                return;
            }
        }

        /// <summary>
        /// Returns the placed beam, or null when fs is null. The endpoints are shifted for camber
        /// before placement. The symbol is activated because an inactive type cannot be placed. The
        /// arc replaces the location line only after the rotation parameters are set.
        /// </summary>
        public FamilyInstance CreateEntity(Document doc, FamilySymbol fs)
        {
            if (fs != null)
            {
                if (CamberDistance != 0.0)
                {
                    // A cambered member is moved by half its depth along ZAxis and half its flange
                    // width along YAxis: D = 0.3 and Bf = 0.2 shift both ends by 0.15 and 0.1.
                    XYZ offset = (ZAxis.Normalize() * D + YAxis.Normalize() * Bf) / 2.0;// for top surface
                    StartPoint = StartPoint + offset;
                    EndPoint = EndPoint + offset;
                }

                fs.ActivateSymbol();

                FamilyInstance beam = Create.CreateBeam(doc, fs, StartPoint, EndPoint);

                // Calculate steel shape plane (https://forums.autodesk.com/t5/revit-api-forum/beam-cross-section-rotation-problem/td-p/6472541)
                int CrossSectionAlignment = (CamberDistance != 0.0) ? 1 : 2;
                var CrossSectionRotation_prop = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_CROSS_SECTION_ROTATION);
                if (CrossSectionRotation_prop != null)
                {
                    CrossSectionRotation_prop.Set(CrossSectionAlignment);
                }

                CrossSectionRotation_prop = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ORIENTATION);
                if (CrossSectionRotation_prop != null)
                {
                    CrossSectionRotation_prop.Set(CrossSectionAlignment);
                }

                // Calculate steel shape rotation angle 
                double rotationAngle = YAxis.AngleTo(XYZ.BasisZ);
                // For a non-vertical member the roll is the signed angle from YAxis to the
                // vertical on the plane normal to XAxis, so XAxis = (1,0,0) with YAxis = (0,0,1)
                // gives 0. For a vertical member the unsigned angle plus a quarter turn is used.
                if (!XYZ.BasisZ.IsAlmostEqualTo(XAxis.Normalize()) && !XYZ.BasisZ.IsAlmostEqualTo(-XAxis.Normalize()))
                {
                    rotationAngle = YAxis.AngleOnPlaneTo(XYZ.BasisZ, XAxis.Normalize());
                }
                else
                {
                    rotationAngle += 1.57079632679;
                }
                rotationAngle = rotationAngle.NormalizeAngle();

                // A cambered member that is flat, near flat or pointing down gets another quarter
                // turn, wrapped once by 2π: 5.0 becomes 6.571 and then 0.288.
                if ((XAxis.DotProduct(XYZ.BasisZ) / XAxis.GetLength()) < angleTolerance && CamberDistance != 0.0)
                {
                    rotationAngle += 1.57079632679;
                    if (rotationAngle >= 2 * Math.PI)
                    {
                        rotationAngle -= 2 * Math.PI;
                    }
                }

                var rotationAngle_prop = beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ROTATION_ANGLE);
                if (rotationAngle_prop != null)
                {
                    rotationAngle_prop.SetParameterValue(rotationAngle, RegionalSettings.DecimalSeparator());
                }

                if (CamberDistance != 0.0)
                {
                    // The arc's midpoint is the middle of the chord pushed CamberDistance along
                    // ZAxis. The sign is chosen so the push has Z ≤ 0 when CamberDirection is
                    // false and Z ≥ 0 when true; a push with zero Z keeps its sign.
                    XYZ cambDir = ZAxis.Normalize()* CamberDistance;
                    if ((!CamberDirection && cambDir.Z > 0) || (CamberDirection && cambDir.Z < 0))
                    {
                        cambDir *= -1;
                    }
                    LocationCurve beamLocationCurve = beam.Location as LocationCurve;
                    XYZ midPoint = (StartPoint + EndPoint) / 2.0 + cambDir;
                    Arc arc = Arc.Create(StartPoint, EndPoint, midPoint);
                    beamLocationCurve.Curve = arc;
                }
                return beam;
            }
            return null;
        }

        /// <summary>
        /// Strips "COE_" from the family name, then scans every file under the catalogue folder for
        /// that section type, or else under SteelLib\&lt;profile&gt;\ below the application
        /// folder's parent. Each file is loaded as a steel library until one lists a type named
        /// like the symbol. The first match fills dirName, fileName without extension and typeName,
        /// and ends the scan; with no folder or no match all three stay empty.
        /// </summary>
        private void GetSteelSectionFileAndType(FamilySymbol fs, out string profileName, out string dirName, out string fileName, out string typeName)
        {
            fileName = string.Empty;
            typeName = string.Empty;
            dirName = string.Empty;

            DirectoryInfo d = new DirectoryInfo(API.File.GetApplicationPath().EnsureEndsWithBackslash());
            profileName = fs.FamilyName.Replace("COE_", ""); 
            
            var root = CatalogUtility.GetSteelCatalogPath(CatalogUtility.SecTypeFromName(profileName));
            if (root.IsEmpty())
            {
                root = $@"{d.Parent.FullName.EnsureEndsWithBackslash()}SteelLib\{profileName}\";
            }
            if (Directory.Exists(root))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(root);
                if (dirInfo.Exists)
                {
                    foreach (var file in dirInfo.GetFiles("*", SearchOption.AllDirectories))
                    {
                        var steelLib = new SteelLibModel(file.FullName, profileName);
                        steelLib.LoadData();
                        var t = steelLib.Types.FirstOrDefault(t => t.Name.IsEqualTo(fs.Name));
                        if (t != null)
                        {
                            var fi = new DirectoryInfo(file.FullName);
                            dirName = fi.Parent.Name;
                            fileName = Path.GetFileNameWithoutExtension(file.FullName);
                            typeName = t.Name;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the type to place, or null with Error set; an empty section family skips the
        /// search. The family COE_&lt;section&gt; is taken from the shared list, or else loaded
        /// from the first matching .rfa found under rfaPath.
        /// </summary>
        private FamilySymbol GetSteelSectionFamilySymbol(string category, string decimalSeparator, string sectionFamily, string sectionType, string country, 
            ref List<Element> _families, Document doc, bool bSkipCatalog)
        {
            FamilySymbol steelFamilySymbol = null;

            if (!sectionFamily.IsEmpty())
            {
                GetSteelLibPath(category, sectionFamily, country, out string rfaPath, out string steelLibPath);

                var familyName = string.Format("COE_{0}", sectionFamily);

                Family steelFamily = _families.FirstOrDefault(f => f.Name.IsEqualTo(familyName)) as Family;

                if (steelFamily == null)
                {
                    _fileName = string.Format("COE_{0}.rfa", sectionFamily);
                    var fi = API.File.FindInSubfolders(rfaPath, _fileName);

                    if (fi != null)
                    {
                        IFamilyLoadOptions loadOptions = new OverwriteParameterLoadOptions(true, true);
                        doc.LoadFamily(fi.FullName, loadOptions, out steelFamily);
                    }
                }

                if (steelFamily != null)
                {
                    // Appending to the shared list lets the next member of this section find the
                    // family without loading it.
                    _families.Add(steelFamily);

                    // Catalogue types need a type name and a country, and are skipped under
                    // bSkipCatalog. The type named after the cleaned section type is reused;
                    // otherwise type 0 is duplicated under that name and each library property
                    // with a matching parameter name is copied.
                    if (!sectionType.IsEmpty() && !country.IsEmpty() && !bSkipCatalog)
                    {
                        var steelLib = new SteelLibModel(steelLibPath, sectionType);
                        steelLib.LoadData();
                        var type = steelLib.Types.FirstOrDefault(t => t.Name.IsEqualTo(sectionType));
                        if (steelFamily != null)
                        {
                            var fs = Utilities.RemoveProhibitedSymbols(sectionType).Trim(' ');
                            steelFamilySymbol = steelFamily.GetFamilySymbol(fs);
                            // duplicate type from library
                            if (steelFamilySymbol == null)
                            {
                                steelFamilySymbol = steelFamily.GetFamilySymbol(0).Duplicate(fs) as FamilySymbol;
                                if (steelFamilySymbol != null && type != null)
                                {
                                    foreach (var p in type.Properties)
                                    {
                                        var param = steelFamilySymbol.GetParameterByName(p.Name);
                                        if (param != null)
                                        {
                                            param.SetParameterValue(p.GetValue(), decimalSeparator);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other members get a type named from their sizes times 1000: Bf = 0.2, D
                        // = 0.3, Tf = 0.012 and Tw = 0.0085 give "Custom 200x300-12.0-8.5", with
                        // widths rounded to whole numbers and thicknesses kept to one decimal. The
                        // named type is reused, or else the first type is duplicated under that
                        // name, and SetParameters writes the sizes either way.
                        string newName = $"Custom {(int)(CoeBf * 1000.0 + 0.5)}x{(int)(CoeD * 1000.0 + 0.5)}-{1000.0 * CoeTf:f1}-{1000.0 * CoeTw:f1}";
                        var fs = steelFamily.GetFamilySymbols();
                        steelFamilySymbol = fs.FirstOrDefault(s => s.Name.IsEqualTo(newName));
                        if (steelFamilySymbol == null)
                        {
                            // duplicate first type
                            steelFamilySymbol = fs.First();
                            if (steelFamilySymbol != null)
                            {
                                steelFamilySymbol = steelFamilySymbol.Duplicate(newName) as FamilySymbol;
                            }
                        }
                        SetParameters(decimalSeparator, steelFamilySymbol);
                    }
                }
            }

            if (steelFamilySymbol == null)
            {
                Error = string.Format("Structural framing not created because {0} family was not found.".Translate(), _fileName);
            }

            return steelFamilySymbol;
        }

        /// <summary>
        /// Writes the section sizes, trying names in turn: width to bf, b or hl, depth to d, h or
        /// vl, flange thickness to tf or t, and web thickness only to tw. A size with none of its
        /// names is skipped; ReadParameters uses the same names.
        /// </summary>
        private void SetParameters(string decimalSeparator, FamilySymbol fs)
        {
            if (fs != null)
            {
                var par = fs.GetParameterByName("bf");
                if (par == null)
                {
                    par = fs.GetParameterByName("b");
                }
                if (par == null)
                {
                    par = fs.GetParameterByName("hl");
                }
                par?.SetParameterValue(Bf, decimalSeparator);

                par = fs.GetParameterByName("d");
                if (par == null)
                {
                    par = fs.GetParameterByName("h");
                }
                if (par == null)
                {
                    par = fs.GetParameterByName("vl");
                }
                par?.SetParameterValue(D, decimalSeparator);

                par = fs.GetParameterByName("tf");
                if (par == null)
                {
                    par = fs.GetParameterByName("t");
                }
                par?.SetParameterValue(Tf, decimalSeparator);

                par = fs.GetParameterByName("tw");
                par?.SetParameterValue(Tw, decimalSeparator);
            }
        }

        /// <summary>
        /// Fills only thickness parameters whose value is exactly 0.0, each falling back on the
        /// other thickness: with Tf = 0 and Tw = 0.01, both tf (or t) and tw get 0.01.
        /// </summary>
        private void SetNotZeroThickness(string decimalSeparator, FamilySymbol steelFamilySymbol)
        {
            if (steelFamilySymbol != null)
            {
                Parameter par = steelFamilySymbol.GetParameterByName("tf");
                if (par == null)
                {
                    par = steelFamilySymbol.GetParameterByName("t");
                }
                if (par != null && par.AsDouble() == 0.0)
                {
                    par.SetParameterValue(Tf != 0.0 ? Tf : Tw, decimalSeparator);
                }

                par = steelFamilySymbol.GetParameterByName("tw");
                if (par != null && par.AsDouble() == 0.0)
                {
                    par.SetParameterValue(Tw != 0.0 ? Tw : Tf, decimalSeparator);
                }
            }
        }

        /// <summary>
        /// Reads the sizes under the same fallback names as SetParameters, keeping the previous
        /// value when no name exists. If EQ finds only one thickness non-zero, the other copies it,
        /// so tf = 0.02 with tw = 0 ends with both at 0.02.
        /// </summary>
        private void ReadParameters(FamilySymbol fs)
        {
            if (fs != null)
            {
                var par = fs.GetParameterByName("bf");
                if (par == null)
                {
                    par = fs.GetParameterByName("b");
                }
                if (par == null)
                {
                    par = fs.GetParameterByName("hl");
                }
                if (par != null)
                {
                    Bf = par.AsDouble();
                }

                par = fs.GetParameterByName("d");
                if (par == null)
                {
                    par = fs.GetParameterByName("h");
                }
                if (par == null)
                {
                    par = fs.GetParameterByName("vl");
                }
                if (par != null)
                {
                    D = par.AsDouble();
                }

                par = fs.GetParameterByName("tf");
                if (par == null)
                {
                    par = fs.GetParameterByName("t");
                }
                if (par != null)
                {
                    Tf = par.AsDouble();
                }

                par = fs.GetParameterByName("tw");
                if (par != null)
                {
                    Tw = par.AsDouble();
                }

                if (API.Extensions.EQ(Tw, 0.0) && !API.Extensions.EQ(Tf, 0.0))
                {
                    Tw = Tf;
                }
                if (!API.Extensions.EQ(Tw, 0.0) && API.Extensions.EQ(Tf, 0.0))
                {
                    Tf = Tw;
                }
            }
        }

        /// <summary>
        /// Get lib path
        /// </summary>
        public void GetSteelLibPath(string category, string sectionFamily, string country, out string rfaDir, out string steelLibPath)
        {
            // rfaDir is the application folder plus the category folder. steelLibPath is the
            // catalogue root for the section's type joined with the country, or
            // SteelLib\<section>\<country> under the application folder's parent when there is no
            // root.
            string assyDir = API.File.GetApplicationPath().EnsureEndsWithBackslash();
            rfaDir = assyDir.ConcatWith(category).EnsureEndsWithBackslash();
            var root = CatalogUtility.GetSteelCatalogPath(CatalogUtility.SecTypeFromName(sectionFamily));
            if (!root.IsEmpty())
            {
                steelLibPath = root + "\\" + country;
            }
            else
            {
                DirectoryInfo dir = new DirectoryInfo(assyDir);
                steelLibPath = $@"{dir.Parent.FullName.EnsureEndsWithBackslash()}SteelLib\{sectionFamily}\{country}";
            }
        }

        #endregion
    }
}
