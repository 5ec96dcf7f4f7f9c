/*
 * Lists fournisseur kinds; Undefined equals zero, so it is the default.
 */
namespace Phx.Components.Data.PatternData.Machine;

public enum FournisseurType
{
  Undefined = 0,
  Friction = 1,
  Programmable = 2,
  Storage = 3
}
