/*
 * Sequential integer codes 0 to 4, one for each section letter.
 */
namespace SelviZa.CloudWorx
{
   public static class SteelSectionType
   {
      public const int I = 0;
      public const int T = 1;
      public const int C = 2;
      public const int O = 3;
      public const int L = 4;
   }
}
