/*
 * Exposes one read-only string naming a license module.
 */
using System.Reflection;

namespace SelviZa.Licensing
{
    [Obfuscation(Exclude = true)]
    public interface IModuleLicensing
    {
        string LicenseModuleName { get; }
    }
}
