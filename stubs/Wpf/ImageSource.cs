// Stand-in of WPF's System.Windows.Media.ImageSource: the type of the host's button images.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
