using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A column of doubles of any size, as Matrix uses it for rows, columns and solutions.
    /// </summary>
    public class Vector : ICloneable
    {
        private readonly double[] _Components;

        public int Size { get { return _Components.Length; } }

        /// <summary>
        /// A zero vector of the given size.
        /// </summary>
        public Vector(int size)
        {
            _Components = new double[size];
        }

        public Vector(Vector other)
        {
            _Components = (double[])other._Components.Clone();
        }

        public double this[int index]
        {
            get { return _Components[index]; }
            set { _Components[index] = value; }
        }

        public object Clone()
        {
            return new Vector(this);
        }
    }
}
