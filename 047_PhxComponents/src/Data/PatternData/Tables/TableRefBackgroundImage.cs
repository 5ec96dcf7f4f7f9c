/*
 * Holds background-image entries keyed by Key16 for a shape size and keeps the stitch-density
 * table's usage in step with them. Adding an item with a nonzero stitch-density key records that
 * reference through UpdateTableUsed. Removing the item releases the reference before the entry
 * leaves the table, so usage stays balanced as long as items go through these overrides.
 */
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Reference-Table for the Background-Images.
/// </summary>
internal class TableRefBackgroundImage : TableRefBase<ITableItemRefBackgroundImage>, ITableRefBackgroundImage
{
    #region Constructor

    /// <summary>
    /// Default Constructor.
    /// </summary>
    /// <param name="shapeSize">the shape-size</param>
    public TableRefBackgroundImage([NotNull] ShapeSizeData shapeSize)
        : base(shapeSize)
    {
    }

    #endregion // Constructor

    #region Properties

    IShapeSizeData ITableRefBackgroundImage.ShapeSize => (IShapeSizeData)Presenter;

    /// <summary>
    /// Gets the shape Size.
    /// </summary>
    [NotNull]
    internal ShapeSizeData ShapeSize => (ShapeSizeData)Presenter;

    #endregion // Properties

    #region Methods

    /// <summary>
    /// Creates the item.
    /// </summary>
    /// <returns>ITableItemRefBackgroundImage instance</returns>
    public override ITableItemRefBackgroundImage CreateItem()
    {
        return new TableItemRefBackgroundImage(null);
    }
    public override TableKind Kind => TableKind.BackgroundImages;

    /// <summary>
    /// get next free mainkey
    /// </summary>
    /// <returns>the next free StitchDensity key</returns>
    public Key16 GetNextFreeMainKey()
    {
        var newKey = Key16.Empty;
        // Tries numbers 1 through 65534 in turn, passing the previous candidate to
        // CreateStitchDensityKey, and returns the first key not yet in the table; Empty means
        // every candidate was taken.
        for (ushort i = 1; i < ushort.MaxValue; i++)
        {
            newKey = StitchDensityTableKeyExtension.CreateStitchDensityKey(newKey, i);
            if (!ContainsKey(newKey))
            {
                return newKey;
            }
        }
        return Key16.Empty;
    }

    public override bool Add(ITableItemRefBackgroundImage item)
    {
        // A zero stitch-density key means no reference, so nothing is registered.
        if (item.StitchDensityKey.Key != 0)
        {
            UpdateTableUsed(Key16.Empty, item.StitchDensityKey, TableKind.StitchDensity, item);
        }
        return base.Add(item);
    }

    public override bool Remove(Key16 key, bool setModified)
    {
        if (ContainsKey(key))
        {
            var item = this[key];
            if (item.StitchDensityKey.Key != 0)
            {
                // The reference moves from the item's key to Empty, the reverse of Add.
                UpdateTableUsed(item.StitchDensityKey, Key16.Empty, TableKind.StitchDensity, item);
            }
        }
        return base.Remove(key, setModified);
    }

    #endregion // Methods
}
