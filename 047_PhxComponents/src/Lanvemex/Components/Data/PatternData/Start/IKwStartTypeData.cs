using JetBrains.Annotations;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Interface to interact between instances of <see cref="KwStartTypeData"/> and clients.
/// </summary>
[Guid("B6E7E406-E955-434C-9E6E-B83CECEE2A6A")]
public interface IKwStartTypeData : IDataContractRef, IPhxCloneable<IKwStartTypeData>
{
    #region Events

    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<KwStartTypeDataProperties>> Changed;

    #endregion

    #region Methods

    /// <summary>
    /// Copies the values of this instance to target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] IKwStartTypeData target);

    #endregion

    #region Properties

    /// <summary>
    /// The start element, which should be applied to Kw-start.
    /// </summary>
    UnionKeKeyOrId StartElementKeyOrId { get; set; }

    /// <summary>
    /// The minimal height of start area in stitches.
    /// </summary>
    ushort MinimalHeightInStitches { get; set; }

    #endregion
}
