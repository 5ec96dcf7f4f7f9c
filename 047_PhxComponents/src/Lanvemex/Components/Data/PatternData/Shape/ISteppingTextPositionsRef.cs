using JetBrains.Annotations;
using System;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Interface to interact with <see cref="SteppingTextPositionsRefProperties"/>.
/// </summary>
public interface ISteppingTextPositionsRef : IDataContractRef
{
    #region Events

    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<SteppingTextPositionsRefProperties>> Changed;

    #endregion

    #region Methods

    /// <summary>
    /// Copies the values of this instance to target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] ISteppingTextPositionsRef target);
    #endregion

    #region Properties

    /// <summary>
    /// Position of applied start insert elements step.
    /// </summary>
    Position<int> StartPosition { get; set; }

    /// <summary>
    /// Position of applied geometry for fabric piece.
    /// </summary>
    Position<int> GeometryPosition { get; set; }

    /// <summary>
    /// Position of bind off structure.
    /// </summary>
    Position<int> EndPosition { get; set; }

    /// <summary>
    /// Position of applied shape marks.
    /// </summary>
    Position<int> ShapeMarkPosition { get; set; }

    /// <summary>
    /// Position of applied knitting range.
    /// </summary>
    Position<int> KnittingRangePosition { get; set; }

    #endregion
}
