namespace Phx.Components.Data.Vectors;

/// <summary>
/// instantiates a cacheable definition
/// </summary>
/// <param name="variant">the vector variant</param>
public struct VectorCacheDefinition(VectorVariants variant)
{
   /// <summary>
   /// the vector variant
   /// </summary>
   public VectorVariants Variant = variant;

   /// <summary>
   /// Scale in Y-Direction in percent
   /// </summary>
   public sbyte ScaleXYPercent = 0;

   /// <summary>
   /// extended cacheable definition
   /// </summary>
   /// <param name="variant">the vector variant</param>
   /// <param name="scaleYPercent">scale in percent</param>
   public VectorCacheDefinition(VectorVariants variant, sbyte scaleYPercent) : this(variant)
   {
      // The value passed as scaleYPercent is stored in ScaleXYPercent; it defaults to 0 in the
      // single-argument form.
      ScaleXYPercent = scaleYPercent;
   }
}
