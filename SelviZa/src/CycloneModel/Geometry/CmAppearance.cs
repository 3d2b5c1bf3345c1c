/*
 * Holds the material settings used to draw a model object: diffuse, specular and emissive colours,
 * plus shininess and transparency. A new appearance defaults to green diffuse, white specular and
 * black emissive, with shininess 0.2 and transparency 0. RGBA is a four-byte colour value type.
 * Its int constructor and AsInt32 both place r in the lowest byte and a in the highest, so a
 * packed colour round-trips through them. The three-channel constructors and the array readers
 * always set alpha to 0.
 */
using System;

namespace SelviZa.CycloneModel.Geometry
{
    public class CmAppearance
    {                       
        private RGBA _DiffusionColor;
        private RGBA _SpecularColor;
        private RGBA _EmmisiveColor;
        private float _Shininess;
        private float _Transparency;


        public CmAppearance()
        {
            _DiffusionColor = RGBA.Green;
            _SpecularColor = RGBA.White;
            _EmmisiveColor = RGBA.Black;
            _Shininess = 0.2f;
            _Transparency = 0f;
        }

        /// <summary>
        /// RGBA is a struct, so these assignments copy the colour values rather than sharing them.
        /// </summary>
        public CmAppearance(CmAppearance other)
        {
            _DiffusionColor = other._DiffusionColor;
            _SpecularColor = other._SpecularColor;
            _EmmisiveColor = other._EmmisiveColor;
            _Shininess = other._Shininess;
            _Transparency = other._Transparency;
        }

        public RGBA DiffusionColor
        {
            get { return _DiffusionColor; }
            set { _DiffusionColor = value; } 
        }
        public RGBA SpecularColor
        {
            get { return _SpecularColor; }
            set { _SpecularColor = value; }
        }
        public RGBA EmmisiveColor
        {
            get { return _EmmisiveColor; }
            set { _EmmisiveColor = value; }
        }
        public float Shininess 
        {
            get { return _Shininess; }
            set { _Shininess = value; }
        }
        public float Transparency 
        {
            get { return _Transparency; } 
            set { _Transparency = value;} 
        }
    }

    /// <summary>
    /// Two colours compare equal only when all four channels match, including alpha.
    /// </summary>
    public struct RGBA
    {
        public static RGBA Black = new RGBA(0,0,0);
        public static RGBA  Red = new RGBA(255,0,0);
        public static RGBA  Green = new RGBA(0,255,0);
        public static RGBA  Yellow = new RGBA(255,255,0);
        public static RGBA  Blue = new RGBA(0,0,255);
        public static RGBA  Magenta = new RGBA(255,0,255);
        public static RGBA  Cyan = new RGBA(0,255,255);
        public static RGBA White = new RGBA(255,255,255);

        public byte r;
        public byte g;
        public byte b;
        public byte a;

        /// <summary>
        /// Each int is cast to byte, which keeps its low 8 bits under C#'s default unchecked
        /// arithmetic, so 300 becomes 44; alpha is set to 0.
        /// </summary>
        public RGBA(int red, int green, int blue)
        {
            r = (byte)red;
            g = (byte)green;
            b = (byte)blue;
            a = (byte)0;
        }

        public RGBA(byte R, byte G, byte B, byte A)
        {
            r = R;
            g = G;
            b = B;
            a = A;
        }

        /// <summary>
        /// Reads the three bytes at offset, offset+1 and offset+2, so the array needs at least
        /// offset+3 elements.
        /// </summary>
        public RGBA(Byte[] rgbArray, int offset)
        {
            r = rgbArray[offset];
            g = rgbArray[offset+1];
            b = rgbArray[offset+2];
            a = 0;
        }

        /// <summary>
        /// Unpacks from the low byte up: 0x11223344 gives r=0x44, g=0x33, b=0x22 and a=0x11.
        /// </summary>
        public RGBA(int color)
        {
            r = (byte)((color) & (0xFF));
            color >>= 8;
            g = (byte)(color & (0xFF));
            color >>= 8;
            b = (byte)(color & (0xFF));
            color >>= 8;
            a = (byte)(color & 0xFF);
        }

        /// <summary>
        /// Packs the channels in the reverse order of the int constructor, so r=0x44, g=0x33,
        /// b=0x22, a=0x11 gives back 0x11223344; an alpha of 128 or more lands in the sign bit and
        /// yields a negative number.
        /// </summary>
        public Int32 AsInt32()
        {
            Int32 retVal = a;
            retVal <<= 8; retVal += b;
            retVal <<= 8; retVal += g;
            retVal <<= 8; retVal += r;       

            //No matter the endian, the above is like SUM( a * 256^3 + b * 256 ^ 2 + g * 256 + r))                 
            return retVal;
        }

        //Convenience static methods.
        public static RGBA FromRGBArray(Byte[] rgbArray, int offset)
        {
            // Gives the same result as the byte-array constructor, with alpha 0.
            return new RGBA((int)rgbArray[offset], (int)rgbArray[offset+1], (int)rgbArray[offset+2]);
        }   

        public static bool operator ==(RGBA a, RGBA b)
        {
            return (a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a);
        }

        public static bool operator !=(RGBA a, RGBA b)
        {
            return (a.r != b.r || a.g != b.g || a.b != b.b || a.a != b.a);
        }
    }
}
