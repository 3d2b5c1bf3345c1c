/*
 * CwFindSteel implements its interface; the private constructor removes the compiler's public
 * default constructor.
 */
namespace SelviZa.CloudWorx.CoClass
{
    public class CwFindSteel : Interface.ICwFindSteel
    {
        private CwFindSteel()
        {
        }
    }
}
