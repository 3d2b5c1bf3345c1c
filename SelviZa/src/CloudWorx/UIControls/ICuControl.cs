/*
 * Contract for a control that provides parameterless close and update operations.
 */
namespace SelviZa.CloudWorx.UIControls
{
    using System.Reflection;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICuControl
    {
        void CloseControl();
        void UpdateCwControl();
    }
}
