/*
 * Holds one candidate family type for the type-choice dialog: its size, its distance from the
 * fitted size, the symbol itself and its name.
 */
using System;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    public class RectObjectData
    {
        public PNT2D Size
        { 
            get; 
            set; 
        }

        public double Error
        {
            get;
            set;
        }

        public object Type
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }
    }
}
