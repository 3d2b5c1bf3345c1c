/*
 * Holds one triangle as three vertex indices; Vertex returns the first for 0, the second for 1,
 * and the third for any other value.
 */
namespace SelviZa.CycloneModel.GeomFacet
{
  [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
  public struct CmTriFace
  {
    public CmTriFace(int v1, int v2, int v3)
    {
      Vertex1 = v1; Vertex2 = v2; Vertex3 = v3;
    }

    public int Vertex(int index)
    {
      return (index == 0) ? Vertex1 : (index == 1) ? Vertex2 : Vertex3;
    }

    public int Vertex1;
    public int Vertex2;
    public int Vertex3;
  }
}
