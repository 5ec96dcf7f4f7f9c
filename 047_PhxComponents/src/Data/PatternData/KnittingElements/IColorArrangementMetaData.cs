/*
 * Declares the metadata side of a color arrangement. It has a Changed event keyed by
 * ColorArrangementMetaDataProperties, a CopyTo onto another metadata object, and a reference to
 * its color arrangement.
 */
#region Using Directives

using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;

#endregion

namespace Phx.Components.Data.PatternData.KnittingElements;

#region IColorArrangementMetaData Enum

public enum ColorArrangementMetaDataProperties
{
    Name,
    FilePath,
    FabricType,
    IsOutOfDate,
    Variant,
    IsFirmware,
    IsFromDb,
    ValidOfVersion,
    ModificationHistory,
    Description,
    Color,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortIndexForToolWindowsInProject
}

#endregion IColorArrangementMetaData Enum



#region IColorArrangementMetaData
public interface IColorArrangementMetaData : IKnittingElementMetaBaseData, ICustomMetaDataBase
{
    event EventHandler<EventArgs<ColorArrangementMetaDataProperties>> Changed;

    void CopyTo([NotNull] IColorArrangementMetaData target);

    /// <summary>
    /// IColorArrangementData.MetaData points the other way, so the two objects hold non-null
    /// references to each other.
    /// </summary>
    [NotNull]
    IColorArrangementData ColorArrangement { get; }

}
#endregion
