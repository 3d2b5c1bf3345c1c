/*
 * Holds a window outline as four corner points and a center, with width, height, opening direction
 * and hinge side.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    public struct CYWINDOWINFO
    {
        /// <summary>
        /// The int argument only provides an explicit initializer: 0 sets every field, and any
        /// other value throws ArgumentException.
        /// </summary>
        public CYWINDOWINFO(int nullInt)
        {
            if (nullInt != 0) throw new ArgumentException("Value must be 0 for struct initialization.");
            LeftUpPoint = new(0, 0);
            RightUpPoint = new(0, 0);
            LeftDownPoint = new(0, 0);
            RightDownPoint = new(0, 0);
            Center = new(0, 0);
            Width = 0;
            Height = 0;
            OpenDirection = OpenDirectionType.Undefined;
            HingeSide = HingeSideType.Undefined;
        }

        public PNT3D LeftUpPoint;
        public PNT3D RightUpPoint;
        public PNT3D LeftDownPoint;
        public PNT3D RightDownPoint;
        public PNT3D Center;
        public double Width;
        public double Height;
        public enum OpenDirectionType
        {
            Undefined,
            In,
            Out
        }
        public OpenDirectionType OpenDirection;
        public enum HingeSideType
        {
            /// <summary>
            /// Left and Right are 1 and 2, and LeftAndRight is 3, which equals 1 | 2.
            /// </summary>
            Undefined = 0,
            Left = 1,
            Right = 2,
            LeftAndRight = 3
        }
        public HingeSideType HingeSide;
    }
}
