/*
 * Pick filter for connecting steels. It accepts elements in eight structural connection
 * categories, plus family instances whose structural type is beam or column. The set of
 * already-picked ids is passed on to the base class.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using static CloudWorx.PickTool;
using System.Collections.Generic;

namespace CloudWorx.Tools.ConnectSteels
{
	internal class SteelSelectionFilter : SelectionFilterWithoutDuplicates
	{
		private readonly LogicalOrFilter _categoryFilter;

		public SteelSelectionFilter(Document document, HashSet<ElementId> addedElements)
			: base(document, addedElements)
		{
			// Built once per filter, so each candidate is tested against a single OR of the
			// category filters.
			_categoryFilter = new LogicalOrFilter(new List<ElementFilter>
				{
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionPlates),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionShearStuds),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionWelds),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionAnchors),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionProfiles),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionBolts),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionHoles),
					new ElementCategoryFilter(BuiltInCategory.OST_StructConnectionPlateEdges)
				});
		}

		protected override bool IsValid(Element element)
		{
			return _categoryFilter.PassesFilter(element) || IsValidFamily(element);
		}

		private bool IsValidFamily(Element element)
		{
			var familyInstance = element as FamilyInstance;
			// Other structural types, such as Brace or NonStructural, fail, as does any element
			// that isn't a FamilyInstance.
			return familyInstance != null && (familyInstance.StructuralType == StructuralType.Beam || familyInstance.StructuralType == StructuralType.Column);
		}
	}
}
