using Phx.Components.Data;
// ReSharper disable InconsistentNaming

namespace Phx.Components.Native.Drawing;

/// <summary>
/// represents a collection of drawn points (CloudOfPoints)
/// </summary>
public unsafe interface ICloudOfPointsInformation
{
   /// <summary>
   /// True when the cloud holds no drawn points.
   /// </summary>
   bool                                         IsEmpty                                                   { get; }

   /// <summary>
   /// returns a pointer to the hit points
   /// </summary>
   void*                                        GetHitPoints                                              ();

   /// <summary>
   /// offsetSize shifts the coordinates in the text.
   /// </summary>
   string                                       ToString                                                  (Dimension<int> offsetSize, bool showValidYinMatrix = true);
}
