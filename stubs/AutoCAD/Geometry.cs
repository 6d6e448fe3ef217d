// Stand-in for the host's Autodesk.AutoCAD.Geometry API: only the members that src/ calls.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public static readonly Point3d Origin = new Point3d(0, 0, 0);
        internal readonly double X, Y, Z;

        internal Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// A placement as a block reference has it: a rotation about Z, then a move.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double _cos, _sin;
        private readonly Point3d _move;

        internal Matrix3d(Point3d move, double degrees)
        {
            _cos = Math.Cos(degrees * Math.PI / 180);
            _sin = Math.Sin(degrees * Math.PI / 180);
            _move = move;
        }

        internal Point3d Apply(Point3d p)
        {
            return new Point3d(_cos * p.X - _sin * p.Y + _move.X, _sin * p.X + _cos * p.Y + _move.Y, p.Z + _move.Z);
        }
    }
}
