/*
 * CwShapeFactory implements its interface; its private constructor removes the compiler's public
 * default constructor.
 */
namespace SelviZa.CloudWorx.CoClass {
    public partial class CwShapeFactory : Interface.ICwShapeFactory {
        private CwShapeFactory() { }
    }
}
