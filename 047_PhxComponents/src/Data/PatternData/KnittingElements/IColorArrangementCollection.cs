/*
 * Declares the keyed set of color arrangements of one pattern project. It covers creation, lookup
 * by Key16 or by instance, and adding, attaching, replacing and removing arrangements.
 * CollectionChanged reports the change type and the arrangement affected. Most members carry
 * ThreadSafe; PatternProject, CreateColorArrangement and GetColorArrangement do not.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

public enum ColorArrangementsCollectionChangeType
{
    Added,
    Removed,
    Exchanged
}

public interface IColorArrangementCollection : IDataContractRef
{
    event EventHandler<EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }


    /* creation */

    [NotNull]
    IColorArrangementData CreateColorArrangement();

    /* getter */


    [ThreadSafe]
    [NotNull]
    IReadOnlyList<IColorArrangementData> ColorArrangements { get; }

    [ThreadSafe]
    [NotNull]
    Key16[] ColorArrangementKeys { get; }

    /// <summary>
    /// The result may be null, so check it before use.
    /// </summary>
    [CanBeNull]
    IColorArrangementData? GetColorArrangement(Key16 key);


    /* setter */

    [ThreadSafe]
    bool AddColorArrangement([NotNull] IColorArrangementData ca);

    /// <summary>
    /// Unlike AddColorArrangement, it returns no bool and its parameter is not marked NotNull.
    /// </summary>
    [ThreadSafe]
    void AttachColorArrangement(IColorArrangementData ca);

    [ThreadSafe]
    bool ReplaceColorArrangement([NotNull] IColorArrangementData ca, bool isUpdate);

    [ThreadSafe]
    void RemoveColorArrangement(Key16 key);
    [ThreadSafe]
    void RemoveColorArrangement([NotNull] IColorArrangementData ca);


    [Pure, ThreadSafe]
    Key16 FindColorArrangement([NotNull] IColorArrangementData ca);

    /// <summary>
    /// Marked Pure, so calling it does not claim the key it returns.
    /// </summary>
    [Pure, ThreadSafe]
    Key16 GetNextFreeKey();
}
