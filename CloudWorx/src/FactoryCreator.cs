/*
 * Holds shared references to the factory objects that a session's factory creator supplies. Each
 * one is fetched by a string key and cast to its interface. InitializeFactories fills them all
 * once, and ViewFactory serves as the marker that this has happened. Reset clears them so the next
 * initialization fetches fresh ones. Until InitializeFactories runs, every property reads null.
 */
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
	public static class FactoryCreator
	{
		public static ICwColorMappingFactory ColorMapFactory { get; private set; }

		public static ICwClippingFactory ClippingFactory { get; private set; }

		public static ICwProjectFactory ProjectFactory { get; private set; }

		public static ICwShapeFactory ShapeFactory { get; private set; }

		public static ICwStorageBrowserFactory StorageBrowserFactory { get; private set; }

		public static ICwViewFactory ViewFactory { get; private set; }

		public static ICwFittingFactory FittingFactory { get; private set; }

		public static ICwClashFactory ClashFactory { get; private set; }

		public static ICwTruSpaceFactory TruSpaceFactory { get; private set; }

		public static void InitializeFactories(ICwSession session)
		{
			// An already set ViewFactory makes repeat calls do nothing; if the "View" lookup
			// returned null, the next call fetches everything again.
			if (ViewFactory != null)
			{
				return;
			}
			ICwFactoryCreator factoryCreator = session.GetFactoryCreator("");
			// A failed cast throws InvalidCastException and leaves the factories assigned before
			// it set.
			ColorMapFactory = (ICwColorMappingFactory)factoryCreator.GetFactory("ColorMap");
			ClippingFactory = (ICwClippingFactory)factoryCreator.GetFactory("Clipping");
			ProjectFactory = (ICwProjectFactory)factoryCreator.GetFactory("Project");
			ShapeFactory = (ICwShapeFactory)factoryCreator.GetFactory("Shape");
			StorageBrowserFactory = (ICwStorageBrowserFactory)factoryCreator.GetFactory("StorageBrowser");
			ViewFactory = (ICwViewFactory)factoryCreator.GetFactory("View");
			FittingFactory = (ICwFittingFactory)factoryCreator.GetFactory("Fitting");
			ClashFactory = (ICwClashFactory)factoryCreator.GetFactory("Clash");
			TruSpaceFactory = (ICwTruSpaceFactory)factoryCreator.GetFactory("TruSpace");
		}

		public static void Reset()
		{
			// Reset does nothing when ViewFactory is null, even if other properties are still set.
			if (ViewFactory == null)
			{
				return;
			}
			ColorMapFactory = null;
			ClippingFactory = null;
			ProjectFactory = null;
			ShapeFactory = null;
			StorageBrowserFactory = null;
			ViewFactory = null;
			FittingFactory = null;
			ClashFactory = null;
			TruSpaceFactory = null;
		}
	}
}
