namespace Phx.Components.Native;

/// <summary>
/// The explicit values 0 to 7 fix each mode's number, so a mode can be renamed or reordered without
/// changing its value.
/// </summary>
public enum RasterImageDesignViewMode
{
   DesignStateOnly                              = 0,
   DesignStateWithForm                          = 1,
   DesignStateWithTransparentFormAndOverlay     = 2,
   DesignStateWithFormAndOverlay                = 3,
   OnlyForms                                    = 4,
   OnlyOverlay                                  = 5,
   OnlyFormsAndOverlay                          = 6,
   None                                         = 7,
   /// <summary>
   /// The design view layers the layer switcher shows: the base (design) layer, the control
   /// (shape) layer and the finishing layer, alone or together; AllLayersInvisible shows none.
   /// </summary>
   BaseLayer                                    = 8,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   BaseAndControlLayer                          = 9,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   BaseAndFinishingLayer                        = 10,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   BaseAndControlAndFinishingLayer              = 11,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   ControlLayer                                 = 12,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   FinishingLayer                               = 13,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   ControlAndFinishingLayer                     = 14,
   /// <summary>See <see cref="BaseLayer"/>.</summary>
   AllLayersInvisible                           = 15,
}
