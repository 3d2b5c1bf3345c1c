/*
 * CwLayer implements its interface; the private constructor removes the compiler's public default
 * constructor.
 */
namespace SelviZa.CloudWorx.CoClass {
    public class CwLayer : Interface.ICwLayer {
        private CwLayer() { }
    }
}
