/*
 * Holds the row range marks of a module, a color arrangement or a pattern element, whichever one
 * was passed to the constructor, and finds free keys for new marks. Main marks use numbers 1 to
 * MaxMainNumber with sub number 0, and sub marks reuse a main number with sub numbers 1 to 99.
 */
using System;
using System.Collections.Concurrent;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.UsedFlags;

namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// A collection of <see cref="ITableItemRefRowRangeMark"/> items
  /// </summary>
  internal class TableRefRowRangeMark : TableRefBase<ITableItemRefRowRangeMark>, ITableRefRowRangeMark
  {
    /// <summary>
    /// This is the highest main number that GetNextFreeMainKey tries.
    /// </summary>
    private const ushort MaxMainNumber = 19;

    #region CTOR

    public TableRefRowRangeMark(ModuleData module) : base(module) { }

    public TableRefRowRangeMark(ColorArrangementData ca) : base(ca) { }

    public TableRefRowRangeMark(PatternElementData patternElement) : base(patternElement) { }

    #endregion

    #region ITableRef (IPatternData) Members

    /// <summary>
    /// Uses an "as" cast, so only the accessor that matches the constructor's presenter type
    /// returns non-null.
    /// </summary>
    IModuleData ITableRefRowRangeMark.Module
    {
      get { return Presenter as ModuleData; }
    }

    [CanBeNull]
    internal ModuleData Module
    {
      get { return Presenter as ModuleData; }
    }

    IColorArrangementData ITableRefRowRangeMark.ColorArrangement
    {
      get { return Presenter as ColorArrangementData; }
    }

    [CanBeNull]
    internal ColorArrangementData ColorArrangement
    {
      get { return Presenter as ColorArrangementData; }
    }

    IPatternElementData ITableRefRowRangeMark.PatternElement
    {
      get { return Presenter as PatternElementData; }
    }

    [CanBeNull]
    internal PatternElementData PatternElement
    {
      get { return Presenter as PatternElementData; }
    }

    #endregion

    #region additional properties for the row range marks

    /// <summary>
    /// This is an explicit cast, so it throws if the presenter is not an IDataContractRef.
    /// </summary>
    public IDataContractRef ParentElement
    {
      get { return (IDataContractRef) Presenter; }
    }

    #endregion

    #region ITableRef Members

    public override ITableItemRefRowRangeMark CreateItem()
    {
      return new TableItemRefRowRangeMark(null);
    }

    public override TableKind Kind
    {
      get { return TableKind.RowRangeMark; }
    }

    /// <summary>
    /// Takes the main number from mainKey and tries sub numbers 1 to 99 in order, returning the
    /// first key not in the table. If subs 1 and 2 exist, the key for sub 3 is returned. If all 99
    /// are taken, it returns Key16.Empty.
    /// </summary>
    public Key16 GetNextFreeSubKey(Key16 mainKey)
    {
      var key  = Key16.Empty;
      var main = mainKey.GetRowRangeMarkMainNumber();

      for (ushort i = 1; i < 100; i++)
      {
        if (!ContainsKey(key = key.CreateRowRangeMarkKey(main, i))) return key;
      }
      return Key16.Empty;
    }

    /// <summary>
    /// get next free key to create new Row Range Mark
    /// </summary>
    public Key16 GetNextFreeMainKey()
    {
      var key = Key16.Empty;

      // Tries main numbers 1 to 19 with sub 0 and returns the first free one, or Key16.Empty when
      // all 19 are taken.
      for (ushort i = 1; i <= MaxMainNumber; i++)
        if (!ContainsKey(key = key.CreateRowRangeMarkKey(i, 0))) return key;

      return Key16.Empty;
    }
    #endregion
  }
}
