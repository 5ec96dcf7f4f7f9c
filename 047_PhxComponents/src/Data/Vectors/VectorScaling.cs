using System.Windows;

namespace Phx.Components.Data.Vectors;

/// <summary>
/// offer methods to calculate scaling and gap issues for vector rendering
/// </summary>
public static class VectorScaling
{
   /// <summary>
   /// Minimum scale level index.
   /// </summary>
   public static int ScaleLevelMinimum => 0;

   /// <summary>
   /// Maximum scale level index.
   /// </summary>
   public static int ScaleLevelMaximum => KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length - 1;

   /// <summary>
   /// Default scale level index.
   /// </summary>
   public static int ScaleLevelDefault => 8;

   /// <summary>
   /// Returns a scale level used for interpretation of vector files on creation of new control instances.
   /// </summary>
   public static int GetScaleLevelPixelWidth(int scaleLevel)
   {
      // Maps an index into SUPPORTED_ZOOM_VALUES; index 8 gives 12, out of range gives -1.
      if (scaleLevel >= 0 && scaleLevel < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length)
         return KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES[scaleLevel];

      return -1;
   }

   /// <summary>
   /// Returns an index of the next scale level.
   /// </summary>
   public static int GetNextScaleLevel(int scaleLevel)
   {
      // Returns -1 at the top level rather than clamping; callers must check for it.
      if (scaleLevel < ScaleLevelMaximum)
         return scaleLevel + 1;

      return -1;
   }

   /// <summary>
   /// Returns an index of the previous scale level.
   /// </summary>
   public static int GetPrevScaleLevel(int scaleLevel)
   {
      // Returns -1 at level 0 and for negative input; callers must check for it.
      if (scaleLevel > 0)
         return scaleLevel - 1;

      return -1;
   }

}
