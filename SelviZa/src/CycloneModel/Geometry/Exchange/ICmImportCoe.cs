/*
 * Reader counterpart with the same scale, translation and rotation settings; entities and named
 * coordinate systems are read as sequences, and it has an explicit Close but no IDisposable.
 */
using System.Collections.Generic;
using System.Reflection;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmImportCoe
    {
        double Scale { get; set; }
        Vector3D Translation { get; set; }
        Quaternion Rotation { get; set; }
        IEnumerable<CmGeometricObj> Entities { get; }
        IEnumerable<CoeNamedUcs> CoordinateSystems { get; }
        void Close();
    }
}
