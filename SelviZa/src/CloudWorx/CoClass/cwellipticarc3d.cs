/*
 * CwEllipticArc3d implements its interface; the private constructor removes the public default
 * constructor.
 */
namespace SelviZa.CloudWorx.CoClass {
    public class CwEllipticArc3d : Interface.ICwEllipticArc3d {
        private CwEllipticArc3d() { }
    }
}
