/*
 * Three-way intersection result: Outside is 0, Inside is 1 and Overlaps is 2.
 */
namespace SelviZa.LinearAlgebra {
    public enum IntersectionType {
        Outside = 0, Inside = 1, Overlaps = 2
    }
}
