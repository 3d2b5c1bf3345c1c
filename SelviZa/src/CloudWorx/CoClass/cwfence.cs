/*
 * CwFence implements its interface; the private constructor stops outside code constructing it
 * with new.
 */
namespace SelviZa.CloudWorx.CoClass {
    public class CwFence : Interface.ICwFence {
        private CwFence() { }
    }
}
