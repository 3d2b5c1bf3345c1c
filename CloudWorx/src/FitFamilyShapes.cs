/*
 * Turns fitted geometry into coloured, named Revit elements: a steel member from a segment and a
 * reference direction, a pipe from a cylinder axis and radius, and a planar patch from a polygon.
 * The constructor reads the document's levels, families, pipe types and decimal separator once.
 * Each create method then builds a local frame where it needs one and packs the data into a
 * GeometricObj. It runs the matching model's Import inside a transaction that sits inside a
 * transaction group, and merges the group on success. Any exception is reported through
 * CrLog.MessageBox instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using SelviZa.LinearAlgebra;
using CloudWorx.UI;
using PipingSystemType = Autodesk.Revit.DB.Plumbing.PipingSystemType;

namespace CloudWorx
{
    internal class FitFamilyShapes
    {
        readonly UIDocument _uiDoc;
        readonly Document _document;
        private List<Element> _structFramFams;
        /// <summary>
        /// Filled in ReadData from pipe fitting families whose fabrication-part parameter reads 5;
        /// those reading 1 go to _flangeFams, and any other value is skipped.
        /// </summary>
        private List<Element> _elbowFams;
        private List<Element> _flangeFams;
        private List<PipeType> _pipeTypes;
        private List<PipingSystemType> _pipePipingSystemTypes;
        /// <summary>
        /// Level whose elevation is nearest zero; it stays null if the document has no levels.
        /// </summary>
        private Level _defaultLevel;
        private string _decimalSeparator;
        /// <summary>
        /// Colour applied to every element created here, so fitted shapes stand out from the model.
        /// </summary>
        private static readonly Color ModelColor = new Color(0, 255, 255);
        
        public FitFamilyShapes(UIDocument uiDoc) 
        {
            _uiDoc = uiDoc;
            _document = _uiDoc.Document;
            ReadData();
        }

        /// <summary>
        /// Caches the lookups once so the create methods do not query the document on every call.
        /// </summary>
        void ReadData() 
        {
            _decimalSeparator = RegionalSettings.DecimalSeparator();
            
            List<Element> lvlAll = _document.GetFromModel(BuiltInCategory.OST_Levels);
            double dist = Double.MaxValue;
            foreach (Element e in lvlAll)
            {
                Level lvl = e as  Level;  
                // The strict less-than keeps the first level found on a tie. For example, levels
                // at -3, 4 and 12 give absolute values 3, 4 and 12, so -3 becomes the default.
                if (Math.Abs(lvl.Elevation) < dist)
                {
                    dist = Math.Abs(lvl.Elevation);
                    _defaultLevel = lvl;
                }
            }

         	_structFramFams = _document.GetFamilies(BuiltInCategory.OST_StructuralFraming);
			_pipeTypes = _document.GetByClass<PipeType>();
            _pipePipingSystemTypes = _document.GetByClass<PipingSystemType>();

            var pipeFittingFams = _document.GetFamilies(BuiltInCategory.OST_PipeFitting);
            _elbowFams = new List<Element>();
            _flangeFams = new List<Element>();
            foreach( Element el in pipeFittingFams)
            {
				Family fam = el as Family;
                if (fam != null)
                {
                    Parameter p = fam.get_Parameter(BuiltInParameter.FABRICATION_PART_TYPE_TO_FABRICATE);
                    if(p != null)
                    {
                        int value = p.AsInteger();
                        if ( value == 5 )
                        {
                            _elbowFams.Add(fam);
                        }
                        else if ( value == 1 )
                        {
                            _flangeFams.Add(fam);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Returns the new structural framing element, or null if anything throws. refX must not be
		/// parallel to the segment, because the cross product would then be zero.
		/// </summary>
		public Element CreateSteelInRevit( XYZ start, XYZ end, XYZ refX, int sectionType, string spec, double width, double height, double flangeThickness, double webThickness, double distance, bool direction )
		{
			try
			{
				Point3D sp = new Point3D( start.X, start.Y, start.Z);
				Point3D ep = new Point3D( end.X, end.Y, end.Z);
				Vector3D vZ = (ep-sp).UnitVector();
				Vector3D vX = new Vector3D( refX.X, refX.Y, refX.Z);
				// Gram–Schmidt by cross products removes refX's component along the axis. For a
				// segment from (0,0,0) to (0,0,10) with refX (1,0,1): vZ is (0,0,1), vY = vZ×refX
				// = (0,1,0), and vX = vY×vZ = (1,0,0).
				Vector3D vY = vZ.Cross(vX).UnitVector();
				vX = vY.Cross(vZ).UnitVector();

				// The three axes are turned into quaternion q, which carries the member's
				// orientation into GeometricObj.
				Matrix3x3 rot = new Matrix3x3( vX, vY, vZ).Transpose();
				Quaternion q = new Quaternion( rot);

				double length = (end - start).GetLength();
				string sectionTypeStr = GetSectionType( sectionType);

                // Points one member length out along the section's x and y axes from the start
                // point, passed with the section data.
                Point3D ps = sp + length * vX;
                Point3D pe = sp + length * vY;
				GeometricObj gObj = new GeometricObj( "StdShapeExtrusion", sp, ep, q, sectionTypeStr, spec, length, height, width, flangeThickness, webThickness, ps, pe, distance, direction);
				using( var tg = new TransactionGroup( _document, "_cwFitSteel"))
				{
                    Element result = null;
					tg.Start();
		            using (SafeTransaction transaction = new SafeTransaction(_document, "create steel"))
					{
						transaction.Start();
                        var steelModel = new StdShapeExtrusionModel();
						string categoryStr = "Structural Framing";
						// Passed by ref, so any list Import leaves in the field is kept for later
						// calls.
						steelModel.Import( _uiDoc.Document, gObj, categoryStr, _decimalSeparator, ref _structFramFams, false);
						if( !steelModel.Error.IsEmpty() ) 
						{
							throw new Exception("modeler.Error");
						}
						CreateUtils.SetColor( _document, steelModel.Entity, ModelColor);
                        StringEntityData.SetEntityName(steelModel.Entity, "CwSteel");
                        result = steelModel.Entity;
						transaction.Commit();
					}
					// Merges the inner transaction into a single group; this is reached only after
					// Commit, because an error throws first.
					tg.Assimilate();
                    return result;
				}
			}
			catch( Exception exc )
			{
				CrLog.MessageBox( ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailCreateSteelFmt), exc.ToString());
				return null;
			}
		}

		/// <summary>
		/// Maps 0 to 4 onto section names, for example 3 to "SteelRectangularTube". Any other
		/// value, negative ones included, falls back to "SteelWideFlange".
		/// </summary>
		public static string GetSectionType( int sectionType)
		{
			string sectionTypeStr = "SteelWideFlange";
			switch( sectionType)
			{
			case 0:
				sectionTypeStr = "SteelWideFlange";
				break;
			case 1:
				sectionTypeStr = "SteelTee";
				break;
			case 2:
				sectionTypeStr = "SteelChannel";
				break;
			case 3:
				sectionTypeStr = "SteelRectangularTube";
				break;
			case 4:
				sectionTypeStr = "SteelAngle";
				break;
			default:
				break;
			}
			return sectionTypeStr;
		}

		public void CreateCylinderInRevit( XYZ start, XYZ end, double radius, bool createAxis)
		{
			try
			{
				// FirstOrDefault yields null when the document has no insulation type; that null
				// is handed to PipeModel as is.
				PipeInsulationType pipeInsulType = _document.GetByClass<PipeInsulationType>().FirstOrDefault();

				Point3D sp = new Point3D( start.X, start.Y, start.Z);
				Point3D ep = new Point3D( end.X, end.Y, end.Z);
				GeometricObj gObj = new GeometricObj( "Cylinder", sp, ep, radius);
				using( var tg = new TransactionGroup( _document, "_cwFitPipe"))
				{
					tg.Start();
					using( var transaction = new SafeTransaction( _document, "create pipe"))
					{
						transaction.Start();

                        var myModel = new PipeModel(pipeInsulType);
                        // First() throws if the document has no piping system types; the catch
                        // below then shows the failure message. _defaultLevel and all cached pipe
                        // types go to Import.
                        myModel.Import(_document, gObj, _pipePipingSystemTypes.First(), _pipeTypes, _defaultLevel);
						if( !myModel.Error.IsEmpty()) 
						{
							throw new Exception("modeler.Error");
						}
						CreateUtils.SetColor( _document, myModel.Entity, ModelColor);
                        StringEntityData.SetEntityName(myModel.Entity, "CwCylinder");
                        transaction.Commit();
					}
					tg.Assimilate();
				}
			}
			catch( Exception exc )
			{
				CrLog.MessageBox( ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailCreateCylinderFmt), exc.ToString());
			}
		}

        /// <summary>
        /// Fewer than three usable vertices returns silently without touching the document. A null
        /// normal is taken from the first two edges.
        /// </summary>
        public void CreatePatchInRevit( XYZ[] vertices, XYZ normal)
        {
            try
            {
                int count = vertices.Length;
                if ( count < 3)
                {
                    return;
                }
                // A closing vertex within 1e-5 of the first is dropped, so a square given as five
                // points with the last repeating the first keeps count 4.
                if ( vertices[count-1].DistanceTo( vertices[0]) < 1e-5)
                {
                    // first vertex coincides to last
                    count--;
                }
                if ( count < 3)
                {
                    // in case of one segment and one vertex
                    return;
                }

                if (normal == null)
                {
                    // The normal comes from the cross product of the first two edges, so winding
                    // order sets which way it points.
                    normal = (vertices[1] - vertices[0]).CrossProduct( vertices[2] - vertices[1]).Normalize();
                }
                else {
                    normal = normal.Normalize();
                }
                // The first edge sets the patch's x axis, which is then re-orthogonalised against
                // the normal.
                XYZ v0 = (vertices[1] - vertices[0]).Normalize();

				Vector3D vZ = new Vector3D( normal.X, normal.Y, normal.Z);
				Vector3D vX = new Vector3D( v0.X, v0.Y, v0.Z);
				Vector3D vY = vZ.Cross(vX).UnitVector();
				vX = vY.Cross(vZ).UnitVector();

				Matrix3x3 rot = new Matrix3x3( vX, vY, vZ).Transpose();
				Quaternion q = new Quaternion( rot);

                Point3D basePoint = new Point3D( vertices[0].X, vertices[0].Y, vertices[0].Z);
                Point2D[] vert2d = new Point2D[count];
                for( int i = 0; i < count; i++)
                {
                    // Each vertex is made relative to vertices[0] and projected onto vX and vY, so
                    // vertex 0 maps to (0,0). For example, (0,0,0), (2,0,0) and (2,1,0) with a
                    // null normal give normal (0,0,1) and 2D points (0,0), (2,0) and (2,1).
                    Vector3D v = new Point3D( vertices[i].X, vertices[i].Y, vertices[i].Z) - basePoint;
                    vert2d[i] = new Point2D( v.Dot(vX), v.Dot(vY));
                }

				GeometricObj gObj = new GeometricObj( "PlanarPatch", vert2d, basePoint, q);
				using( var tg = new TransactionGroup( _document, "_cwFitPatch"))
				{
					tg.Start();
		            using (SafeTransaction transaction = new SafeTransaction(_document, "create patch"))
					{
						transaction.Start();
                        var patchModel = new PlanarPatchModel();
						patchModel.Import( _uiDoc.Document, gObj);
						if( !patchModel.Error.IsEmpty()) 
						{
							throw new Exception("modeler.Error");
						}
						CreateUtils.SetColor( _document, patchModel.Entity, ModelColor);
                        StringEntityData.SetEntityName(patchModel.Entity, "CwPlanarPatch");
						transaction.Commit();
					}
					tg.Assimilate();
				}
			}
			catch( Exception exc )
			{
				CrLog.MessageBox( ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailCreatePatchFmt), exc.ToString());
			}
        }
}
}
