/*
 * Pairs a recess depth with a choice between window and door.
 */
using System;

namespace SelviZa.CloudWorx
{
    public struct CYWINDOWFITPARAM
    {
        /// <summary>
        /// new CYWINDOWFITPARAM(0) gives Door with depth 0, but default(CYWINDOWFITPARAM) gives
        /// Window, because Window is 0.
        /// </summary>
        public CYWINDOWFITPARAM(int nullInt)
        {
            if (nullInt != 0) throw new ArgumentException("Value must be 0 for struct initialization.");

            RecessDepth = 0;
            ObjType = ToolType.Door;
        }
        
        public CYWINDOWFITPARAM(double recess, ToolType typ)
        {
            RecessDepth = recess;
            ObjType = typ;
        }

        public double RecessDepth;
        public enum ToolType
        {
            Window,
            Door
        }

        public ToolType ObjType;
    }
}
