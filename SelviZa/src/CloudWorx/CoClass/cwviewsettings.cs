/*
 * CwViewSettings implements its interface; the private constructor stops outside code using new.
 */
namespace SelviZa.CloudWorx.CoClass
{
    public class CwViewSettings : Interface.ICwViewSettings {
        private CwViewSettings() { }
    }
}
