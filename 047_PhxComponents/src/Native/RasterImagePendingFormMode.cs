namespace Phx.Components.Native;

/// <summary>
/// LikeCutOut is documented as not used, so Layered is the mode in effect.
/// </summary>
public enum RasterImagePendingFormMode
{
   /// <summary>
   /// not used at present
   /// </summary>
   LikeCutOut = 0,

   Layered = 1
}
