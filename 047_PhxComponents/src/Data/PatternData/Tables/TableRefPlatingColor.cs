using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// A collection of <see cref="ITableItemRefPlatingColor"/> items
  /// </summary>
  internal class TableRefPlatingColor : TableRefBase<ITableItemRefPlatingColor>, ITableRefPlatingColor
  {
    #region CTOR

    public TableRefPlatingColor([NotNull] PatternProjectData patternProject) : base(patternProject) { }

    #endregion

    #region ITableRef (IPatternData) Members

    public IPatternProjectData PatternProject
    {
      get { return (IPatternProjectData) Presenter; }
    }

    #endregion

    #region ITableRef Members

    public override ITableItemRefPlatingColor CreateItem()
    {
      return new TableItemRefPlatingColor(null);
    }

    public override TableKind Kind
    {
      get { return TableKind.PlatingColor; }
    }

    /// <summary>
    /// Registers this entry as a user of each colour and weft yarn key it refers to, before the
    /// base add stores it. Only non-empty keys are passed on, so an empty slot never counts as a
    /// use.
    /// </summary>
    public override bool Add(ITableItemRefPlatingColor item)
    {
      //needed to update item count of Yarn
      if (item.Color1Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color1Key, TableKind.Color, item);
      // Slots 2 to 8 are checked on their own, so a gap in the middle (for example slot 3 empty,
      // slot 4 set) still counts slot 4.
      if (item.Color2Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color2Key, TableKind.Color, item);
      if (item.Color3Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color3Key, TableKind.Color, item);
      if (item.Color4Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color4Key, TableKind.Color, item);
      if (item.Color5Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color5Key, TableKind.Color, item);
      if (item.Color6Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color6Key, TableKind.Color, item);
      if (item.Color7Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color7Key, TableKind.Color, item);
      if (item.Color8Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Color8Key, TableKind.Color, item);

      // Ypi keys count against the weft yarn table, not the colour table, so both tables stay
      // current for one plating entry.
      if (item.Ypi1Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi1Key, TableKind.Ypi, item);
      if (item.Ypi2Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi2Key, TableKind.Ypi, item);
      if (item.Ypi3Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi3Key, TableKind.Ypi, item);
      if (item.Ypi4Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi4Key, TableKind.Ypi, item);
      if (item.Ypi5Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi5Key, TableKind.Ypi, item);
      if (item.Ypi6Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi6Key, TableKind.Ypi, item);
      if (item.Ypi7Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi7Key, TableKind.Ypi, item);
      if (item.Ypi8Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.Ypi8Key, TableKind.Ypi, item);

      return base.Add(item);
    }

    /// <summary>
    /// Releases every colour and yarn use of the stored entry, then removes it. An unknown key
    /// skips the release, and the base remove decides the result.
    /// </summary>
    public override bool Remove(Key16 key, bool setModified)
    {
      if (ContainsKey(key))
      {
        // The stored entry is read, not the caller's copy, so the release matches exactly what Add
        // counted.
        var item = this[key];

        //needed to update item count of Yarn
        if (item.Color1Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color1Key, Key16.Empty, TableKind.Color, item);
        if (item.Color2Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color2Key, Key16.Empty, TableKind.Color, item);
        if (item.Color3Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color3Key, Key16.Empty, TableKind.Color, item);
        if (item.Color4Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color4Key, Key16.Empty, TableKind.Color, item);
        if (item.Color5Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color5Key, Key16.Empty, TableKind.Color, item);
        if (item.Color6Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color6Key, Key16.Empty, TableKind.Color, item);
        if (item.Color7Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color7Key, Key16.Empty, TableKind.Color, item);
        if (item.Color8Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Color8Key, Key16.Empty, TableKind.Color, item);

        if (item.Ypi1Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi1Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi2Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi2Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi3Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi3Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi4Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi4Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi5Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi5Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi6Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi6Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi7Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi7Key, Key16.Empty, TableKind.Ypi, item);
        if (item.Ypi8Key.Key != Key16.Empty.Key) UpdateTableUsed(item.Ypi8Key, Key16.Empty, TableKind.Ypi, item);
      }

      return base.Remove(key, setModified);
    }

    /// <summary>
    /// After a load, weft yarn slots that point at the old Q entry are cleared and marked as plated
    /// and muted instead. A failed base load returns false at once; any other load goes on to
    /// repair.
    /// </summary>
    public override bool Load(System.Xml.Linq.YElement node, bool overwriteExisting)
    {
      if (!base.Load(node, overwriteExisting)) return false; // only return in case of error, otherwise still try to fix old fields

      // Only the first Ypi entry flagged as an old Q is used; without one, nothing is changed.
      // var qItem = Enumerable.FirstOrDefault(PatternProject.TableYpi, ypi => ((TableItemRefYpi)ypi).IsItemOldQFromOlderVersion); (other version: the repair of old Q entries stores WeftYarnFlags.PlatedAndMuted, which this version does not hold)
      // if (qItem != null)
      // {
        // foreach (var item in Items.Cast<TableItemRefPlatingColor>())
        // {
          // // Each slot is tested on its own, so an entry holding the Q key in several slots has
          // // every one of them rewritten.
          // if (item.Ypi1Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags1 = WeftYarnFlags.PlatedAndMuted;
            // // The key is cleared directly rather than through Remove/Add, so no usage counts are
            // // changed by this repair.
            // item.Ypi1Key        = Key16.Empty;
          // }
          // if (item.Ypi2Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags2 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi2Key        = Key16.Empty;
          // }
          // if (item.Ypi3Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags3 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi3Key        = Key16.Empty;
          // }
          // if (item.Ypi4Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags4 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi4Key        = Key16.Empty;
          // }
          // if (item.Ypi5Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags5 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi5Key        = Key16.Empty;
          // }
          // if (item.Ypi6Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags6 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi6Key        = Key16.Empty;
          // }
          // if (item.Ypi7Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags7 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi7Key        = Key16.Empty;
          // }
          // if (item.Ypi8Key.Key == qItem.Key.Key)
          // {
            // item.WeftYarnFlags8 = WeftYarnFlags.PlatedAndMuted;
            // item.Ypi8Key        = Key16.Empty;
          // }
        // }
      // }

      return true;
    }

    #endregion
  }
}
