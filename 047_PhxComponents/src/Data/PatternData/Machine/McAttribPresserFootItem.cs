/*
 * Describes one catalogue presser-foot type: its offsets DeltaA to DeltaC, a usage bit mask and a
 * table of allowed operations. Each Usable property tests one bit of UsableMask. CopyTo duplicates
 * an item and gives the target its own dictionary.
 */
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
  internal class McAttribPresserFootItem : IMcAttribPresserFootItem
  {
    /// <summary>
    /// The JSON constructor of McAttribPresserFoot fills this with a key for every
    /// AllowedOperations member. An item made with the default constructor holds null here until
    /// the field is set.
    /// </summary>
    public Dictionary<AllowedOperations, bool> AllowedOperationsOfPresserFoot;

    #region IMcAttribPresserFootItem interface

    public PresserFootTypeId TypeID { get; set; }
    public double DeltaA { get; set; }
    public double DeltaB { get; set; }
    public double DeltaC { get; set; }
    /// <summary>
    /// Each Usable property below tests one bit of this mask. Example: a mask holding only
    /// UsableRearToLeft makes UsableRearToLeft true and the other five false.
    /// </summary>
    public PresserFootUsableMask UsableMask { get; set; }
    public bool UsableFrontToLeft => ( UsableMask & PresserFootUsableMask.UsableFrontToLeft ) != 0;
    public bool UsableFrontToRight => ( UsableMask & PresserFootUsableMask.UsableFrontToRight ) != 0;
    public bool UsableRearToLeft => ( UsableMask & PresserFootUsableMask.UsableRearToLeft ) != 0;
    public bool UsableRearToRight => ( UsableMask & PresserFootUsableMask.UsableRearToRight ) != 0;
    public bool UsableAsWeaveIn => ( UsableMask & PresserFootUsableMask.UsableAsWeaveIn ) != 0;
    public bool UsableAsKnittingIn => ( UsableMask & PresserFootUsableMask.UsableAsKnittingIn ) != 0;
    public string Comment { get; set; }
    /// <summary>
    /// Throws if AllowedOperationsOfPresserFoot is null.
    /// </summary>
    public bool GetIfFunctionIsPossible( AllowedOperations operation )
      => AllowedOperationsOfPresserFoot[operation];

    #endregion

    /// <summary>
    /// Kopiert die Daten vom Objekt an dieser Position in das übergebene Zielobjekt.
    /// </summary>
    /// <param name="destination">Das Zielobjekt in das die Daten kopiert werden.</param>
    public void CopyTo( IMcAttribPresserFootItem destination )
    {
      // A null destination is ignored; any other IMcAttribPresserFootItem type makes the cast
      // throw InvalidCastException.
      if ( destination == null ) return;
      McAttribPresserFootItem target = (McAttribPresserFootItem)destination;

      // AllowedOperationsOfPresserFoot is copied into a new dictionary of the target.
      target.AllowedOperationsOfPresserFoot = this.AllowedOperationsOfPresserFoot == null
        ? null
        : new Dictionary<AllowedOperations, bool>( this.AllowedOperationsOfPresserFoot );
      target.TypeID = this.TypeID;
      target.DeltaA = this.DeltaA;
      target.DeltaB = this.DeltaB;
      target.DeltaC = this.DeltaC;
      target.UsableMask = this.UsableMask;
      target.Comment = this.Comment;
    }
  }
}
