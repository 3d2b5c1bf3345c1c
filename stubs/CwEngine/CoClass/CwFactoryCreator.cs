// Stand-in for the point-cloud engine's factory creator (COM coclass CwFactoryCreator): the other
// half of 004's CoClass/cwfactorycreator.cs.
using System;
using System.Collections.Generic;

namespace SelviZa.CloudWorx.CoClass
{
    public partial class CwFactoryCreator
    {
        private readonly Dictionary<string, object> _factories = new Dictionary<string, object>();

        internal static CwFactoryCreator Create()
        {
            return new CwFactoryCreator();
        }

        /// <summary>One factory per name and creator; an unknown name throws.</summary>
        public object GetFactory(string name)
        {
            if (name != null && _factories.TryGetValue(name, out object factory))
                return factory;
            switch (name)
            {
                case "ColorMap": factory = CwSession.New<CwColorMappingFactory>(); break;
                case "Clipping": factory = CwSession.New<CwClippingFactory>(); break;
                case "Project": factory = CwSession.New<CwProjectFactory>(); break;
                case "Shape": factory = CwSession.New<CwShapeFactory>(); break;
                case "StorageBrowser": factory = CwSession.New<CwStorageBrowserFactory>(); break;
                case "View": factory = CwSession.New<CwViewFactory>(); break;
                case "Fitting": factory = CwSession.New<CwFittingFactory>(); break;
                case "Clash": factory = CwSession.New<CwClashFactory>(); break;
                case "TruSpace": factory = CwSession.New<CwTruSpaceFactory>(); break;
                default: throw new ArgumentException("Unknown factory: " + name, nameof(name));
            }
            _factories[name] = factory;
            return factory;
        }
    }
}
