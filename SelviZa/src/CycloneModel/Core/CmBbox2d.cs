using System;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// Axis-aligned 2-D box. A new box is empty until a point is added.
    /// </summary>
    public class CmBbox2d
    {
        private Point2D _Min = new Point2D(double.MaxValue);
        private Point2D _Max = new Point2D(-double.MaxValue);

        public Point2D MinCorner { get { return _Min; } }
        public Point2D MaxCorner { get { return _Max; } }

        /// <summary>
        /// The four corners counter-clockwise from MinCorner.
        /// </summary>
        public Point2D[] Corners
        {
            get
            {
                return new Point2D[]
                {
                    _Min, new Point2D(_Max.X, _Min.Y), _Max, new Point2D(_Min.X, _Max.Y)
                };
            }
        }

        public void Add(Point2D point)
        {
            _Min = new Point2D(Math.Min(_Min.X, point.X), Math.Min(_Min.Y, point.Y));
            _Max = new Point2D(Math.Max(_Max.X, point.X), Math.Max(_Max.Y, point.Y));
        }
    }
}
