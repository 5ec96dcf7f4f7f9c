/*
 * Property names of a plating color table item: identity and flag members, then three numbered
 * groups of eight slots each for color keys, Ypi keys and weft yarn flags. All values are
 * implicit, so inserting a member renumbers every member after it.
 */
namespace Phx.Components.Data.PatternData.Tables
{
  public enum TableItemRefPlatingColorProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    IsAutomaticPlatingColor,
    Color1Key,
    Color2Key,
    Color3Key,
    Color4Key,
    Color5Key,
    Color6Key,
    Color7Key,
    Color8Key,
    Ypi1Key,
    Ypi2Key,
    Ypi3Key,
    Ypi4Key,
    Ypi5Key,
    Ypi6Key,
    Ypi7Key,
    Ypi8Key,
    WeftYarnFlags1,
    WeftYarnFlags2,
    WeftYarnFlags3,
    WeftYarnFlags4,
    WeftYarnFlags5,
    WeftYarnFlags6,
    WeftYarnFlags7,
    WeftYarnFlags8,
    IsIkatPlating,
    /// <summary>
    /// Obsolete - Property remains in place for backwards compatibility
    /// </summary>
    PresserFootType,
    /// <summary>
    /// Declared after the obsolete PresserFootType, so removing that member would shift
    /// Description's value down by one.
    /// </summary>
    Description,
  }
}
