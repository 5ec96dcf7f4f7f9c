using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the ShapeLine table.
/// </summary>
public interface ITableRefShapeLine :
    ITableRefBase<ITableItemRefShapeLine>
{
    /// <summary>
    /// Gets access to the shape.
    /// </summary>
    [NotNull]
    ISingleShapeData SingleShape { get; }

    /// <summary>
    /// Determines whether the item with the specified main key has child rows.
    /// </summary>
    /// <param name="key">The shape line main key.</param>
    /// <returns><see langword="true"/> if the item with the specified main key contains one or more sub items; otherwise, <see langword="false"/>.</returns>
    [Pure]
    bool HasSubItems(Key16 key);

    /// <summary>
    /// Determines whether the specified item contains child rows.
    /// </summary>
    /// <param name="item">The ShapeLine item.</param>
    /// <returns><see langword="true"/> if the item contains one or more sub items; otherwise, <see langword="false"/>.</returns>
    [Pure]
    bool HasSubItems([NotNull] ITableItemRefShapeLine item);

    /// <summary>
    /// Retrieves the parent row.
    /// </summary>
    /// <param name="subLine">The sub line of the parent row.</param>
    /// <returns>The parent row; or null if the passed shape line has no parent row.</returns>
    [CanBeNull]
    [Pure]
    ITableItemRefShapeLine GetMainLine([NotNull] ITableItemRefShapeLine subLine);

    /// <summary>
    /// Determines the first MainKey that does not yet exist in combination with a MainKey.
    /// </summary>
    /// <returns>A free MainKey.</returns>
    /// <exception cref="Exception">An exception is thrown if no free key was found.</exception>
    [Pure]
    Key16 GetFreeMainKey();

    /// <summary>
    /// Determines two MainKeys that do not yet exist with this MainKey.
    /// </summary>
    /// <param name="key1">The first key.</param>
    /// <param name="key2">The second key.</param>
    /// <returns><see langword="true"/> if two free keys were found; otherwise, <see langword="false"/>.</returns>
    /// <exception cref="Exception">An exception is thrown if no free key was found.</exception>
    [Pure]
    bool GetFreeMainKeys(out Key16 key1, out Key16 key2);

    /// <summary>
    /// Gets the first sub key that does not yet exist for a main key.
    /// </summary>
    /// <param name="mainKey">The main key for which the sub key is wanted.</param>
    /// <returns>A free sub key for the passed main key.</returns>
    /// <exception cref="Exception">An exception is thrown if no free key was found.</exception>
    [Pure]
    Key16 GetFreeSubKey(Key16 mainKey);

    /// <summary>
    /// Determines two SubKeys that do not yet exist with this MainKey.
    /// </summary>
    /// <param name="mainKey">The main key for which the sub key is wanted.</param>
    /// <param name="key1">The first key.</param>
    /// <param name="key2">The second key.</param>
    /// <returns><see langword="true"/> if two free keys were found; otherwise, <see langword="false"/>.</returns>
    /// <exception cref="Exception">An exception is thrown if no free key was found.</exception>
    [Pure]
    bool GetFreeSubKeys(Key16 mainKey, out Key16 key1, out Key16 key2);

    /// <summary>
    /// Finds the corresponding widening information for a ShapeLine and a knitting device.
    /// </summary>
    /// <param name="shapeLineKey">The identification key.</param>
    /// <param name="targetKnittingTechnology">The target machine.</param>
    /// <param name="wideningKey">The identification key of the KeKe (Type: 1A00).</param>
    /// <param name="formFlags">Widening adjustments (left, right, center).</param>
    /// <param name="wideningWidth">The widening Width for adjustments.</param>
    /// <param name="isMultiStepWidening">Gets a value indicating whether a widening is multi step (stepID = 0).</param>
    /// <param name="subShapeLine">Gets the row with the data of the widening.</param>
    /// <returns><see langword="true"/> if a widening compatible for the specified parameters; otherwise, <see langword="false"/>.</returns>
    [Pure]
    bool FindWideningInformation(Key16 shapeLineKey, KnittingTechnology targetKnittingTechnology, ref KeKey16 wideningKey, ref FormFlags formFlags, ref ushort wideningWidth, ref bool isMultiStepWidening, out ITableItemRefShapeLine subShapeLine);
}
