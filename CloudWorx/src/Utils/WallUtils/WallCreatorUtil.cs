/*
 * Helps build walls. It returns a wall type, either the given one or a duplicate with a unique
 * name whose compound structure is scaled to a target thickness. It sets a wall's top-constraint
 * level, and it gives the offset of a location line from the wall centerline as a fraction of
 * thickness. Duplication and the structure change each use their own transaction.
 * SetWallTopConstraint sets a parameter directly, so its caller must hold an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CloudWorx.Utils;

namespace CloudWorx.Utils.WallUtils
{
    internal class WallCreatorUtil
    {
        private readonly Document _document;

        public WallCreatorUtil(Document document)
        {
            _document = document;
        }

        public WallType GetWallType(bool createNewType, WallType wallType, double thickness, IEnumerable<WallType> addedWallTypes)
        {
            // The name is first made unique against the wall types the caller has already added.
            return GetWallType(createNewType, wallType, thickness, Util.CreateUniqueName(wallType.Name, addedWallTypes));
        }

        public WallType GetWallType(bool createNewType, WallType wallType, double thickness, string newTypeName)
        {
            var _wallType = default(WallType);
            if (createNewType)
            {
                Util.DoTransaction(_document, "Creating new wall type", delegate ()
                {
                    try
                    {
                        _wallType = (WallType)wallType.Duplicate(newTypeName);
                    }
                    catch
                    {
                        // If duplicating under that name throws, the retry uses a name made unique
                        // against every wall type in the document.
                        var wallTypes = new FilteredElementCollector(_document).OfClass(typeof(WallType)).ToElements().Cast<WallType>().ToList();
                        _wallType = (WallType)wallType.Duplicate(Util.CreateUniqueName(_document, BuiltInCategory.OST_Walls, newTypeName, typeof(WallType), wallTypes));
                    }
                });
                // Thickness is applied after the duplication transaction has finished, in a
                // transaction of its own.
                SetWallThickness(_wallType, thickness);
            }
            else
            {
                // An existing type is returned as is, and the thickness argument is ignored.
                _wallType = wallType;
            }
            return _wallType;
        }

        public void SetWallTopConstraint(Element wall, Level _wallTopConstraintLevel)
        {
            if (wall == null || _wallTopConstraintLevel == null)
            {
                return;
            }

            // WALL_HEIGHT_TYPE holds the top-constraint level and takes that level's id; a wall
            // without it is left unchanged.
            var wallTopConstraintParameter = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
            if (wallTopConstraintParameter != null)
            {
                wallTopConstraintParameter.Set(_wallTopConstraintLevel.Id);
            }
        }

        private void SetWallThickness(WallType wallType, double thickness)
        {
            var compoundStructure = wallType.GetCompoundStructure();
            if (compoundStructure == null)
            {
                return;
            }

            // An invalid structure is reported in an error box and the type is left unchanged.
            if (!compoundStructure.IsValid(_document, out var errorMap, out var twoLayerErrorMap))
            {
                var sbuilder = new System.Text.StringBuilder(200);
                sbuilder.Append("Error map:\n");
                // Each map is joined into text; an empty map adds nothing.
                sbuilder.Append(string.Join("\n", errorMap.Select(v => $"{v.Key} {v.Value}")));
                sbuilder.Append("\nTwo layer errors map:\n");
                sbuilder.Append(string.Concat(twoLayerErrorMap.Select(v => $"{v.Key} {v.Value}")));
                CrLog.ErrorBox("CompoundStructure is Invalid", $"WallType = {wallType.Name} Thickness={thickness}", sbuilder.ToString());
                return;
            }

            // Non-simple regions along level 0 keep their widths and only simple regions are
            // scaled; with width 300, fixed 50 and target 550 the factor is (550-50)/(300-50)=2,
            // giving 50+500=550.
            var fixedSimpleRegionWidth = compoundStructure.GetRegionsAlongLevel(0).Where(v => !compoundStructure.IsSimpleRegion(v)).Sum(v => compoundStructure.GetWidth(v));
            var currentWidth = compoundStructure.GetWidth();
            var normCoef = (thickness - fixedSimpleRegionWidth) / (currentWidth - fixedSimpleRegionWidth);
            foreach (var simpleRegionId in compoundStructure.GetRegionIds().Where(compoundStructure.IsSimpleRegion))
            {
                var newRegionWidth = compoundStructure.GetWidth(simpleRegionId) * normCoef;
                compoundStructure.ChangeRegionWidth(simpleRegionId, newRegionWidth);
            }

            // The widths were changed on a local structure, which takes effect only when set back
            // on the type here.
            Util.DoTransaction(_document, "WallType thickness changing", delegate ()
            {
                wallType.SetCompoundStructure(compoundStructure);
            });
        }

        /// <summary>
        /// The result runs from -0.5 at the exterior finish face through 0 at the centerline to 0.5
        /// at the interior finish face.
        /// </summary>
        public double GetShiftValue(WallLocationLine selectedLocationLine, WallType wallType)
        {
            if (selectedLocationLine == WallLocationLine.WallCenterline)
            {
                return 0.0;
            }

            if (selectedLocationLine == WallLocationLine.FinishFaceExterior)
            {
                return -0.5;
            }

            if (selectedLocationLine == WallLocationLine.FinishFaceInterior)
            {
                return 0.5;
            }

            // Starting at -1 makes the first layer index 0 after the increment.
            int layerNumber = -1;
            double distanceToCoreStart = 0.0, coreLayersDistance = 0.0;
            var compoundStructure = wallType.GetCompoundStructure();

            // Without a compound structure, the core lines get the same fractions as the matching
            // finish faces and centerline, so each of the six location lines returns here.
            if (compoundStructure == null)
            {
                if (selectedLocationLine == WallLocationLine.CoreCenterline)
                {
                    return 0.0;
                }

                if (selectedLocationLine == WallLocationLine.CoreExterior)
                {
                    return -0.5;
                }

                if (selectedLocationLine == WallLocationLine.CoreInterior)
                {
                    return 0.5;
                }
            }

            var firstCoreLayer = compoundStructure.GetFirstCoreLayerIndex();
            var lastCoreLayer = compoundStructure.GetLastCoreLayerIndex();

            // Layers are listed from exterior to interior, so widths before the first core layer
            // give the distance to the core and the loop stops after the last core layer.
            foreach (var currentLayer in compoundStructure.GetLayers())
            {
                layerNumber++;
                var currentLayerWidth = currentLayer.Width;

                if (layerNumber < firstCoreLayer)
                {
                    distanceToCoreStart += currentLayerWidth;
                }
                else if (layerNumber > lastCoreLayer)
                {
                    break;
                }
                else
                {
                    coreLayersDistance += currentLayerWidth;
                }
            }

            var thickness = compoundStructure.GetWidth();

            if (selectedLocationLine == WallLocationLine.CoreCenterline)
            {
                // With layers 20, 100 (core) and 30, thickness is 150: core centerline gives
                // -0.5+70/150, about -0.033, core exterior -0.5+20/150, about -0.367, and core
                // interior -0.5+120/150=0.3.
                return -0.5 + (distanceToCoreStart + (coreLayersDistance / 2)) / thickness;
            }
            if (selectedLocationLine == WallLocationLine.CoreExterior)
            {
                return -0.5 + distanceToCoreStart / thickness;
            }
            if (selectedLocationLine == WallLocationLine.CoreInterior)
            {
                return -0.5 + (distanceToCoreStart + coreLayersDistance) / thickness;
            }

            // Reached only for a value other than the six handled location lines.
            throw new System.Exception();
        }
    }
}
