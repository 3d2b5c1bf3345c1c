/*
 * Annotation value kinds; Integer is an alias for Int32 (0), so Single is 1 and Max is 4.
 */
namespace SelviZa.CycloneModel.Geometry
{
    public enum AnnotationType { Int32, Integer = Int32, Single, Double, Text, Max }
}
