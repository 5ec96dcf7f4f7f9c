/*
 * Holds color-parameter entries keyed by Key16 and keeps knitting-element usage in step with the
 * references each entry carries. Add registers every set, nonzero knitting-element reference in an
 * item's border processing, intarsia binding, knit-in and knit-out data. Remove releases the same
 * references before the entry is dropped. The indexer falls back from the exact key to its main
 * key and then to the default entry stored under key 65535, which Default caches on first use.
 * RemoveEmpty removes an entry without releasing its references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Reference-Table for the Color-Parameters.
/// </summary>
internal class TableRefColorParameter : TableRefBase<ITableItemRefColorParameter>, ITableRefColorParameter
{
    #region - Constructor -
    /// <summary>
    /// Default Constructor.
    /// </summary>
    /// <param name="patternProject">the project to use</param>
    public TableRefColorParameter([NotNull] PatternProjectData patternProject)
        : base(patternProject)
    {
    }
    #endregion // - Constructor -
    #region - Properties -
    IPatternProjectData ITableRefColorParameter.PatternProject => (IPatternProjectData)Presenter;

    /// <summary>
    /// Gets the pattern project.
    /// </summary>
    [NotNull]
    internal PatternProjectData PatternProject => (PatternProjectData)Presenter;
    #endregion // - Properties -

    #region - Methods -
    /// <summary>
    /// Creates the item.
    /// </summary>
    /// <returns>ITableItemRefColorParameter instance</returns>
    public override ITableItemRefColorParameter CreateItem()
    {
        return new TableItemRefColorParameter(null);
    }
    public override TableKind Kind => TableKind.ColorParameter;


    #region - Method -

    /// <summary>
    /// the defaultentry, should be always unchanged !
    /// </summary>
    TableItemRefColorParameter defaultEntry;
    /// <summary>
    /// Gets the default entry, never changed!
    /// </summary>
    [NotNull]
    internal TableItemRefColorParameter Default
    {
        // Looks up key 65535 once under the items lock and caches the result, so later calls
        // return it without locking. A null result throws InvalidOperationException and is not
        // cached, so the next call looks it up again.
        get
        {
            if (defaultEntry == null)
            {
                lock (items)
                {
                    // This entry is the fallback the indexer returns for keys that have neither
                    // their own entry nor a main entry.
                    defaultEntry = (TableItemRefColorParameter)items[new Key16(65535)];
                }
                if (defaultEntry == null)
                {
                    throw new InvalidOperationException("Default value not accessable");
                }
            }
            return defaultEntry;
        }
    }
    /// <summary>
    /// Gets the items.
    /// </summary>
    public IEnumerable<TableItemRefColorParameter> Items
    {
        get
        {
            lock (items)
            {
                // A copy is taken under the lock, so it can be enumerated after the lock is
                // released.
                return items.Values.Cast<TableItemRefColorParameter>().ToList();
            }
        }
    }
    /// <summary>
    /// Gets the item of the key, of its main key, or the default entry.
    /// </summary>
    /// <param name="key">the key</param>
    [ThreadSafe]
    new public ITableItemRefColorParameter this[Key16 key]
    {
        get
        {
            if (ContainsKey(key))
            {
                return base[key];
            }

            // A missing key is split into its main and sub numbers. Sub number 0 means the key
            // already is a main key that was not found, so Default is returned. Otherwise the main
            // key with sub 0 is tried: a missing (12,3) with (12,0) present yields the (12,0)
            // entry, and if that is missing as well, Default is returned.
            key.GetColorKeyMainAndSubNumber(out ushort mainNumber, out ushort subNumber);
            if (subNumber == 0)
            {
                return Default;
            }
            var mainKey = key.CreateColorKey(mainNumber, 0);
            if (ContainsKey(mainKey))
            {
                return base[mainKey];
            }
            return Default;
        }
    }
    #endregion // - Method -
    /// <summary>
    /// Adds the only into table.
    /// </summary>
    /// <param name="item">the item to add.</param>
    /// <returns>
    /// true if item was added, false otherwise.
    /// </returns>
    bool ITableRefColorParameter.AddEmpty(ITableItemRefColorParameter item)
    {
        // Calls the two-argument Add overload with false instead of the single-argument override
        // below, which is where module usage is registered.
        return Add(item, false);
    }
    /// <summary>
    /// Removes the only from table.
    /// </summary>
    /// <param name="item">the item to remove.</param>
    /// <returns>
    /// true if item was removed, false otherwise.
    /// </returns>
    bool ITableRefColorParameter.RemoveEmpty(ITableItemRefColorParameter item)
    {
        // Calls base.Remove directly, so the override below is bypassed and no module usage is
        // released for the item's references.
        return base.Remove(item.Key, false);
    }

    public override bool Add(ITableItemRefColorParameter item)
    {
        // Each of the nine optional references is registered only when it has a value and a
        // nonzero key. UpdateModuleUsed gets KeKey16.Empty as the old value and the reference as
        // the new one, marking it as used by this item.
        if (item.BorderProcessing.LeftCorrectingKnittingElement.HasValue)
        {
            if (item.BorderProcessing.LeftCorrectingKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.BorderProcessing.LeftCorrectingKnittingElement.Value, item);
            }
        }

        if (item.BorderProcessing.RightCorrectingKnittingElement.HasValue)
        {
            if (item.BorderProcessing.RightCorrectingKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.BorderProcessing.RightCorrectingKnittingElement.Value, item);
            }
        }

        if (item.BorderProcessing.MultiGaugeKnittingElement.HasValue)
        {
            if (item.BorderProcessing.MultiGaugeKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.BorderProcessing.MultiGaugeKnittingElement.Value, item);
            }
        }

        if (item.IntarsiaBinding.LeftBindingKnittingElement.HasValue)
        {
            if (item.IntarsiaBinding.LeftBindingKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.IntarsiaBinding.LeftBindingKnittingElement.Value, item);
            }
        }

        if (item.IntarsiaBinding.RightBindingKnittingElement.HasValue)
        {
            if (item.IntarsiaBinding.RightBindingKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.IntarsiaBinding.RightBindingKnittingElement.Value, item);
            }
        }

        if (item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.HasValue)
        {
            if (item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value, item);
            }
        }

        if (item.KnitIn.KnittingElement.HasValue)
        {
            if (item.KnitIn.KnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.KnitIn.KnittingElement.Value, item);
            }
        }

        if (item.KnitOut.KnittingElement.HasValue)
        {
            if (item.KnitOut.KnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.KnitOut.KnittingElement.Value, item);
            }
        }

        if (item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.HasValue)
        {
            if (item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.Value.Key.Key != 0)
            {
                UpdateModuleUsed(KeKey16.Empty, item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.Value, item);
            }
        }

        // The registrations above do not depend on what base.Add returns.
        return base.Add(item);
    }

    public override bool Remove(Key16 key, bool setModified)
    {
        // Only an entry that is present has its references released; for an unknown key,
        // base.Remove runs alone.
        if (items.ContainsKey(key))
        {
            // The key is present, so the indexer returns this key's own entry rather than a
            // main-key or default fallback.
            var item = this[key];
            if (item.BorderProcessing.LeftCorrectingKnittingElement.HasValue)
            {
                if (item.BorderProcessing.LeftCorrectingKnittingElement.Value.Key.Key != 0)
                {
                    // Mirrors Add: the same nine fields are checked in the same order, and each
                    // set, nonzero reference goes from itself to KeKey16.Empty, releasing the
                    // usage this item held.
                    UpdateModuleUsed(item.BorderProcessing.LeftCorrectingKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.BorderProcessing.RightCorrectingKnittingElement.HasValue)
            {
                if (item.BorderProcessing.RightCorrectingKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.BorderProcessing.RightCorrectingKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.BorderProcessing.MultiGaugeKnittingElement.HasValue)
            {
                if (item.BorderProcessing.MultiGaugeKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.BorderProcessing.MultiGaugeKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.IntarsiaBinding.LeftBindingKnittingElement.HasValue)
            {
                if (item.IntarsiaBinding.LeftBindingKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.IntarsiaBinding.LeftBindingKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.IntarsiaBinding.RightBindingKnittingElement.HasValue)
            {
                if (item.IntarsiaBinding.RightBindingKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.IntarsiaBinding.RightBindingKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.HasValue)
            {
                if (item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.KnitIn.KnittingElement.HasValue)
            {
                if (item.KnitIn.KnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.KnitIn.KnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.KnitOut.KnittingElement.HasValue)
            {
                if (item.KnitOut.KnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.KnitOut.KnittingElement.Value, KeKey16.Empty, item);
                }
            }

            if (item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.HasValue)
            {
                if (item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.Value.Key.Key != 0)
                {
                    UpdateModuleUsed(item.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.Value, KeKey16.Empty, item);
                }
            }
        }
        // References are released before base.Remove drops the entry, while the item can still be
        // read.
        return base.Remove(key, setModified);
    }

    #endregion // - Methods -
}
