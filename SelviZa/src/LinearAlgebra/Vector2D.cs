using System;

using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 2-D direction or displacement: two doubles, a value type.
    /// </summary>
    public struct Vector2D
    {
        private double _X;
        private double _Y;

        public double X { get { return _X; } set { _X = value; } }
        public double Y { get { return _Y; } set { _Y = value; } }

        public Vector2D(double x, double y)
        {
            _X = x;
            _Y = y;
        }

        public double LengthSquared { get { return _X * _X + _Y * _Y; } }

        public double Length { get { return Math.Sqrt(LengthSquared); } }

        public bool IsZeroLength { get { return LengthSquared <= Tolerances.LengthSquared; } }

        public double Dot(Vector2D other)
        {
            return _X * other._X + _Y * other._Y;
        }

        /// <summary>
        /// Z of the 3-D cross product: positive when other turns counter-clockwise from this.
        /// </summary>
        public double Cross(Vector2D other)
        {
            return _X * other._Y - _Y * other._X;
        }

        public override string ToString()
        {
            return StringTable.Vector2DFormat(_X, _Y);
        }

        public static Vector2D operator *(double s, Vector2D v)
        {
            return new Vector2D(v._X * s, v._Y * s);
        }
    }
}
