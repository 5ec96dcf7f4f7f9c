namespace Phx.Components.Technic
{
  using System.Collections.Generic;
  using System.Linq;
  using Phx.Components.Data;
  using Phx.Components.Data.PatternData;
  using Phx.Components.Data.PatternData.KnittingElements;
  using Phx.Components.Data.PatternData.Shape;
  using Phx.Components.Data.PatternData.State;

  /// <summary>
  /// The form symbols.
  /// </summary>
  public class FormSymbols : IFormSymbols
  {
    #region Implemented Interfaces

    #region IFormSymbols
    /// <summary>
    /// Gets or sets the row.
    /// </summary>
    public IRowData Row { get; set; }

    /// <summary>
    /// Gets or sets the border pos left.
    /// </summary>
    public int BorderPosLeft { get; set; }

    /// <summary>
    /// Gets or sets the border pos right.
    /// </summary>
    public int BorderPosRight { get; set; }

    /// <summary>
    /// Gets or sets the shape step dir.
    /// </summary>
    public ShapeSteppingDirection ShapeStepDir { get; set; }

    /// <summary>
    /// Gets or sets the entry dir.
    /// </summary>
    public ShapeEntryDirection EntryDir { get; set; }

    /// <summary>
    /// Gets or sets the border step left.
    /// </summary>
    public int BorderStepLeft { get; set; }

    /// <summary>
    /// Gets or sets the border step right.
    /// </summary>
    public int BorderStepRight { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether border docking or gore.
    /// </summary>
    public bool IsBorderDockingOrGore { get; set; }

    /// <summary>
    /// Gets or sets the form nr.
    /// </summary>
    public byte FormNr { get; set; }

    #region Properties
    /// <summary>
    /// Gets or sets the list form symbol entry.
    /// </summary>
    public IList<IFormSymbols.IFormSymbolEntry> ListFormSymbolEntry { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// The get knitting element sub type.
    /// </summary>
    /// <returns>
    /// The <see cref="ModuleSubTypes"/>.
    /// </returns>
    public ModuleSubTypes GetKnittingElementSubType()
    {
      // ListFormSymbolEntry has no initializer, so it must be assigned before this call. Any() on
      // a null list throws an ArgumentNullException rather than taking the empty branch.
      if (!this.ListFormSymbolEntry.Any())
      {
        // An empty entry list yields the enum's zero value, which is indistinguishable from a
        // first entry that actually carries that sub type. Callers needing to tell them apart must
        // check the list themselves.
        return default(ModuleSubTypes);
      }

      // Only the first entry decides the sub type, even when later entries have other sub types,
      // so callers that mix sub types in one row get just the first. First() cannot throw here
      // because the empty case has already returned.
      return this.ListFormSymbolEntry.First().ModuleSubType;
    }
    #endregion
    #endregion
    #endregion

    #region Nested Types

    #region Classes
    /// <summary>
    /// The form symbol entry.
    /// </summary>
    public class FormSymbolEntry : IFormSymbols.IFormSymbolEntry
    {
      #region Implemented Interfaces
      #region IFormSymbolEntry
      /// <summary>
      /// Gets or sets the insert pos.
      /// </summary>
      public int InsertPos { get; set; }

      /// <summary>
      /// Gets or sets the border pos.
      /// </summary>
      public int BorderPos { get; set; }

      /// <summary>
      /// Gets or sets the row.
      /// </summary>
      public IRowData Row { get; set; }

      /// <summary>
      /// Gets or sets the width.
      /// </summary>
      public int Width { get; set; }

      /// <summary>
      /// Gets or sets the symbol form flags.
      /// </summary>
      public FormFlags SymbolFormFlags { get; set; }

      /// <summary>
      /// Gets or sets the rack step.
      /// </summary>
      public int RackStep { get; set; }

      /// <summary>
      /// Gets or sets the shape step dir.
      /// </summary>
      public ShapeSteppingDirection ShapeStepDir { get; set; }

      /// <summary>
      /// Gets or sets the entry dir.
      /// </summary>
      public ShapeEntryDirection EntryDir { get; set; }

      /// <summary>
      /// Gets or sets the module type.
      /// </summary>
      public ModuleTypes ModuleType { get; set; }

      /// <summary>
      /// Gets or sets the module sub type.
      /// </summary>
      public ModuleSubTypes ModuleSubType { get; set; }

      /// <summary>
      /// Gets or sets the side.
      /// </summary>
      public AttribSide Side { get; set; }

      /// <summary>
      /// Gets or sets the column mark.
      /// </summary>
      public int ColumnMark { get; set; }

      /// <summary>
      /// Gets or sets the main key.
      /// </summary>
      public KeKey16 MainKey { get; set; }

      /// <summary>
      /// Gets or sets the form modul key.
      /// </summary>
      public KeKey16 FormModulKey { get; set; }

      /// <summary>
      /// Gets or sets the layer.
      /// </summary>
      public KwLayer Layer { get; set; }
      #endregion
      #endregion
    }
    #endregion

    #endregion
  }
}
