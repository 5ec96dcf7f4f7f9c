#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using JetBrains.Annotations;

#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// There is no Exchanged value here, unlike the regular collection.
/// </summary>
public enum ColorArrangementCollectionInEditModeChangeType
{
    Added,
    Removed
};

/// <summary>
/// Holds the copies of colour arrangements made while they are being edited, kept apart from the
/// regular collection.
/// </summary>
public interface IColorArrangementCollectionInEditMode : IDataContractRef
{
    event EventHandler<EventArgs<ColorArrangementCollectionInEditModeChangeType, IColorArrangementData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    /* creation */

    /// <summary>ONLY USED FOR THE SO-CALLED 'EDIT ON THE FLY' CASE.</summary>
    [CanBeNull]
    IColorArrangementData? CreateCopyOfColorArrangement([NotNull] IColorArrangementData originalColorArrangement);

    /// <summary>ONLY USED FOR THE SO-CALLED 'EDIT ON THE FLY' CASE.</summary>
    [CanBeNull]
    IColorArrangementData? CreateCopyOfColorArrangement(Key16 originalColorArrangementKey);

    /* =====================================================        
     * 
     * Getter
     * 
     * =====================================================*/
    /// <summary>
    /// ONLY USED FOR THE SO-CALLED 'EDIT ON THE FLY' CASE.
    /// This method ignores e.g. the slot barrings.
    /// </summary>
    [NotNull]
    IReadOnlyList<Key16> ColorArrangementKeys { get; }

    /// <summary>
    /// ONLY USED FOR THE SO-CALLED 'EDIT ON THE FLY' CASE.
    /// </summary>
    [NotNull]
    IReadOnlyList<IColorArrangementData> ColorArrangements { get; }


    /* =====================================================        
     * 
     * Setter
     * 
     * =====================================================*/
    void RemoveColorArrangement(Key16 key);
    /// <summary>
    /// Removes the copy held in edit mode, not the original arrangement.
    /// </summary>
    void RemoveColorArrangement([NotNull] IColorArrangementData ca);


    /* =====================================================        
     * 
     * Helper
     * 
     * =====================================================*/
    IStateCompareResult CompareStateInEditMode(Key16 key);
}
