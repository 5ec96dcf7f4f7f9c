/*
 * Keeps the plating yarn carrier entries of an order and keeps the usage counts of the Color table
 * in step with the color keys those entries hold. Add reports each non-empty YcColor1Key to
 * YcColor8Key as newly used before the base stores the entry, and Remove reports them as released
 * before the base drops it. Usage reports and SetModified go to the recolor slim state when one
 * was given to the constructor; otherwise usage goes to the presenter and modification to the
 * base.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// A collection of <see cref="ITableItemRefPlatingYarnCarrier"/> items
  /// </summary>
  internal class TableRefPlatingYarnCarrier : TableRefBase<ITableItemRefPlatingYarnCarrier>, ITableRefPlatingYarnCarrier
  {
    /// <summary>
    /// When not null, this takes over both modification and table-usage reporting from the owning
    /// order. When null, the normal order path is used.
    /// </summary>
    private readonly Phx.Components.Data.PatternData.State.RecolorSlimStateData recolorSlimState;

    #region CTOR

    /// <summary>
    /// modifyEnqueue becomes the base presenter, and Order later casts it back to OrderData.
    /// </summary>
    public TableRefPlatingYarnCarrier([NotNull]  OrderData modifyEnqueue,
                                      [CanBeNull] RecolorSlimStateData recolorSlimState) : base(modifyEnqueue)
    {
      this.recolorSlimState = recolorSlimState;
    }

    #endregion

    #region ITableRef (IPatternData) Members

    IOrderData ITableRefPlatingYarnCarrier.Order
    {
      get { return (IOrderData) Presenter; }
    }

    [NotNull]
    internal OrderData Order
    {
      // This is an explicit cast, so it throws if the presenter is not an OrderData.
      get { return (OrderData) Presenter; }
    }


    public override void SetModified()
    {
      // Only one target is notified: the recolor slim state if present, otherwise the base.
      if (recolorSlimState != null) recolorSlimState.SetModified();
      else base.SetModified();
    }

    #endregion

    #region ITableRef Members

    public override ITableItemRefPlatingYarnCarrier CreateItem()
    {
      return new TableItemRefPlatingYarnCarrier(null);
    }

    public override TableKind Kind
    {
      get { return TableKind.PlatingYarnCarrier; }
    }

    /// <summary>
    /// Each non-empty slot makes one call with Key16.Empty as the old key and the slot key as the
    /// new key. An entry with colors only in slots 1 and 3 makes two calls; empty slots are
    /// skipped.
    /// </summary>
    public override bool Add(ITableItemRefPlatingYarnCarrier item)
    {
      //needed to update item count of Yarn
      if (item.YcColor1Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor1Key, TableKind.Color, item);
      if (item.YcColor2Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor2Key, TableKind.Color, item);
      if (item.YcColor3Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor3Key, TableKind.Color, item);
      if (item.YcColor4Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor4Key, TableKind.Color, item);
      if (item.YcColor5Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor5Key, TableKind.Color, item);
      if (item.YcColor6Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor6Key, TableKind.Color, item);
      if (item.YcColor7Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor7Key, TableKind.Color, item);
      if (item.YcColor8Key.Key != Key16.Empty.Key) UpdateTableUsed(Key16.Empty, item.YcColor8Key, TableKind.Color, item);

      return base.Add(item);
    }

    public override bool Remove(Key16 key, bool setModified)
    {
      // Keys are released only for an entry that exists. For an unknown key, base.Remove is still
      // called.
      if (ContainsKey(key))
      {
        var item = this[key];

        //needed to update item count of Yarn
        if (item.YcColor1Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor1Key, Key16.Empty, TableKind.Color, item);
        // The arguments are reversed from Add: the slot key is the old key and Key16.Empty is the
        // new key, which releases the color.
        if (item.YcColor2Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor2Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor3Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor3Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor4Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor4Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor5Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor5Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor6Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor6Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor7Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor7Key, Key16.Empty, TableKind.Color, item);
        if (item.YcColor8Key.Key != Key16.Empty.Key) UpdateTableUsed(item.YcColor8Key, Key16.Empty, TableKind.Color, item);
      }

      return base.Remove(key, setModified);
    }

    /// <summary>
    /// Add and Remove call this override, so their usage updates follow the same recolor routing.
    /// </summary>
    public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
      if (recolorSlimState != null) recolorSlimState.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
      else Presenter.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }
    #endregion
  }
}
