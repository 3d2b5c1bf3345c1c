/*
 * Disposable writer contract that takes a scale, translation and rotation, accepts geometric
 * objects and named offset-and-rotation coordinate systems one at a time, and can also be closed
 * explicitly.
 */
using System;
using System.Reflection;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmExportCoe : IDisposable
    {
        double Scale { get; set; }
        Vector3D Translation { get; set; }
        Quaternion Rotation { get; set; }
        int AddEntity(CmGeometricObj element);
        int AddUcs(string name, Vector3D offset, Quaternion rotation);
        void Close();
    }
}
