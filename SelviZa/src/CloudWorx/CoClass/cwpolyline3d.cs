/*
 * CwPolyline3d implements its interface; its private constructor stops the compiler adding a
 * public default constructor.
 */
namespace SelviZa.CloudWorx.CoClass {
    public partial class CwPolyline3d : Interface.ICwPolyline3d {
        private CwPolyline3d() { }
    }
}
