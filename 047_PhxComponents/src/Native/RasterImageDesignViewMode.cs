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
}
