using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// Builds a Windows-style va_list image for the engine's ...V entry points: one 8-byte slot
    /// per argument (integers and pointers as 64-bit values, floating point as double, strings
    /// as pointers to copies in unmanaged memory). The slots stay pinned, and the strings
    /// allocated, until Dispose.
    /// </summary>
    public sealed class VaList : IDisposable
    {
        private readonly long[] _slots;
        private readonly List<IntPtr> _strings = new List<IntPtr>();
        private GCHandle _handle;

        public VaList(bool unicode, object[] args)
        {
            _slots = new long[Math.Max(args.Length, 1)];
            for (int i = 0; i < args.Length; i++)
            {
                _slots[i] = ToSlot(unicode, args[i]);
            }
            _handle = GCHandle.Alloc(_slots, GCHandleType.Pinned);
        }

        private long ToSlot(bool unicode, object arg)
        {
            switch (arg)
            {
                case null:
                    return 0;
                case string s:
                    IntPtr p = unicode ? Marshal.StringToHGlobalUni(s) : Marshal.StringToHGlobalAnsi(s);
                    _strings.Add(p);
                    return p.ToInt64();
                case IntPtr ip:
                    return ip.ToInt64();
                case bool b:
                    return b ? 1 : 0;
                case float f:
                    return BitConverter.DoubleToInt64Bits(f);
                case double d:
                    return BitConverter.DoubleToInt64Bits(d);
                case ulong ul:
                    return unchecked((long)ul);
                case IConvertible c:
                    return c.ToInt64(null);
                default:
                    throw new ArgumentException("Unsupported va_list argument type " + arg.GetType());
            }
        }

        public IntPtr AddrOfPinnedObject()
        {
            return _handle.AddrOfPinnedObject();
        }

        public void Dispose()
        {
            if (_handle.IsAllocated)
            {
                _handle.Free();
            }
            foreach (IntPtr p in _strings)
            {
                Marshal.FreeHGlobal(p);
            }
            _strings.Clear();
        }
    }
}
