/*
 * Removes entries from statistic dictionaries in place and returns nothing, so callers see the
 * change on the instance they passed. One group drops placeholder keys: three SymbolId values, an
 * Empty key or the integer zero. The other group, the CleanupUnUsedItems overloads, drops every
 * entry whose SumCount is zero. The methods share no state, and each removal only shrinks the set
 * of keys, so running both kinds on the same dictionary gives the same result in either order.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;

public static class DataCleaner
{
    /// <summary>
    /// Each of the three keys is checked on its own; a missing key leaves the dictionary unchanged,
    /// so a second call has no effect.
    /// </summary>
    public static void CleanupNeedleActions(Dictionary<SymbolId, IStatisticNeedleActionItem> needleActionItems)
    {
        if (needleActionItems.ContainsKey(SymbolId.Nichts)) needleActionItems.Remove(SymbolId.Nichts);
        if (needleActionItems.ContainsKey(SymbolId.UnknownSymbolOrCharacteristic)) needleActionItems.Remove(SymbolId.UnknownSymbolOrCharacteristic);
        if (needleActionItems.ContainsKey(SymbolId.Struktur)) needleActionItems.Remove(SymbolId.Struktur);
    }

    /// <summary>
    /// Keys are matched by substring against the enum member names, so any key whose text contains
    /// one of the names anywhere is dropped.
    /// </summary>
    public static void CleanupStitchLengthsWithNeedleActions(Dictionary<string, IStatisticStitchLengthWithNeedleActionItem> stitchLengthWithNeedleActionItems)
    {
        // Keys are gathered first because removing from a Dictionary while enumerating it with
        // foreach throws InvalidOperationException.
        var keysForRemove = new List<string>();
        foreach (var item in stitchLengthWithNeedleActionItems)
        {
            // The three checks are independent, so a key containing two of the names is added to
            // the list twice.
            if (item.Key.Contains(SymbolId.Nichts.ToString())) keysForRemove.Add(item.Key);
            if (item.Key.Contains(SymbolId.UnknownSymbolOrCharacteristic.ToString())) keysForRemove.Add(item.Key);
            if (item.Key.Contains(SymbolId.Struktur.ToString())) keysForRemove.Add(item.Key);
        }

        foreach (var key in keysForRemove)
        {
            // The ContainsKey guard makes a duplicate from the list a no-op. For example, a key
            // containing both Nichts and Struktur is removed on its first pass and skipped on its
            // second.
            if (stitchLengthWithNeedleActionItems.ContainsKey(key)) stitchLengthWithNeedleActionItems.Remove(key);
        }
    }

    /// <summary>
    /// Only the Empty key is dropped; every other entry stays whatever its counts are.
    /// </summary>
    public static void CleanupKnittingElements(Dictionary<KeKey16, IStatisticKnittingElementItem> knittingElementItems)
    {
        if (knittingElementItems.ContainsKey(KeKey16.Empty)) knittingElementItems.Remove(KeKey16.Empty);
    }

    public static void CleanupYarnColors(Dictionary<Key16, IStatisticYarnColorItem> yarnColorItems)
    {
        // The same Empty-key removal is applied to yarn colours, stitch lengths and plating
        // offsets.
        if (yarnColorItems.ContainsKey(Key16.Empty)) yarnColorItems.Remove(Key16.Empty);
    }

    public static void CleanupStitchLengths(Dictionary<Key16, IStatisticStitchLengthItem> statisticStitchLengthItems)
    {
        if (statisticStitchLengthItems.ContainsKey(Key16.Empty)) statisticStitchLengthItems.Remove(Key16.Empty);
    }

    public static void CleanupPlatingOffsets(Dictionary<Key16, IStatisticTableBaseItem> storagePlatingOffset)
    {
        if (storagePlatingOffset.ContainsKey(Key16.Empty)) storagePlatingOffset.Remove(Key16.Empty);
    }

    public static void CleanupPresserFootData(Dictionary<int, IStatisticPresserFootData> presserFootData)
    {
        // Here the placeholder is the integer key 0; every other key stays, including negative
        // ones.
        if (presserFootData.ContainsKey(0)) presserFootData.Remove(0);
    }

    /// <summary>
    /// Die Funktion ist dafür gedacht, dass alle Daten in den Dictionaries entfernt werden, die bisher gar nicht benutzt wurden. Hintergrund ist, dass
    /// zum Beispiel eine Anpassung gemacht wurde und diese nachträglich eventuell rückgängig gemacht wurde, dann dürfen keine statistischen Informationen
    /// in der Kategorie angezeigt werden.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticTableBaseItem> items)
    {
        // A set collects the keys first and the second loop removes them, because the dictionary
        // cannot be changed while the first loop enumerates it.
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            // Only an exact zero counts as unused; any nonzero SumCount keeps the entry.
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    /// <summary>
    /// Die Funktion ist dafür gedacht, dass alle Daten in den Dictionaries entfernt werden, die bisher gar nicht benutzt wurden. Hintergrund ist, dass
    /// zum Beispiel eine Anpassung gemacht wurde und diese nachträglich eventuell rückgängig gemacht wurde, dann dürfen keine statistischen Informationen
    /// in der Kategorie angezeigt werden.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticBaseItem> items)
    {
        // Same two-pass removal as above; the compiler picks the overload from the dictionary's
        // declared value type.
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    /// <summary>
    /// This overload and the ones after it repeat the same collect-then-remove steps for other item
    /// types.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticColorArrangementItem> items)
    {
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticModuleArrangementItem> items)
    {
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    public static void CleanupUnUsedItems(Dictionary<int, IStatisticRackingValueItem> items)
    {
        // The key type follows the dictionary, here an int, so the set type must match it.
        HashSet<int> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    /// <summary>
    /// This overload removes zero-count needle actions by any SumCount value, while
    /// CleanupNeedleActions removes the three placeholder symbols regardless of count.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<SymbolId, IStatisticNeedleActionItem> items)
    {
        HashSet<SymbolId> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    /// <summary>
    /// Unlike CleanupKnittingElements, this overload can also remove the Empty key, but only when
    /// its SumCount is zero.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<KeKey16, IStatisticKnittingElementItem> items)
    {
        HashSet<KeKey16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticYarnColorItem> items)
    {
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticStitchLengthItem> items)
    {
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }

    /// <summary>
    /// An empty dictionary passes through both loops without change.
    /// </summary>
    public static void CleanupUnUsedItems(Dictionary<Key16, IStatisticYarnCarrierItem> items)
    {
        HashSet<Key16> keys = [];
        foreach (var item in items)
        {
            if (item.Value.SumCount == 0)
                keys.Add(item.Key);
        }
        foreach (var key in keys)
            items.Remove(key);
    }
}
