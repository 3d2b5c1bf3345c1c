// Stand-in of WPF's System.Windows.Media.Imaging.BitmapImage and BitmapCacheOption, with only the
// members the add-in's ribbon code uses (BeginInit, UriSource, CacheOption, EndInit).
using System.IO;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        Default = 0,
        OnDemand = 0,
        OnLoad = 1,
        None = 2
    }

    public sealed class BitmapImage : ImageSource
    {
        private bool _initializing;
        private byte[] _data;

        public Uri UriSource { get; set; }

        public BitmapCacheOption CacheOption { get; set; }

        public void BeginInit()
        {
            if (_initializing)
                throw new InvalidOperationException("BeginInit called twice.");
            _initializing = true;
        }

        // With OnLoad the whole file is read here, so it is not held open afterwards.
        public void EndInit()
        {
            if (!_initializing)
                throw new InvalidOperationException("EndInit without BeginInit.");
            _initializing = false;
            if (UriSource == null)
                throw new InvalidOperationException("UriSource is not set.");
            if (CacheOption == BitmapCacheOption.OnLoad)
                _data = File.ReadAllBytes(UriSource.LocalPath);
        }
    }
}
