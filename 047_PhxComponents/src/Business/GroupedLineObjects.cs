/*
 * Groups shape parts with a repeat count and gives the group value equality, so that two groups
 * built from equal parts in the same order with the same count compare equal. The constructor
 * copies the given line objects into a new list of shape parts. A group is itself a shape part, so
 * groups can nest. The equality operators hand off to Equals. Equals relies on a private helper
 * that walks both part lists position by position and recurses into nested groups.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using System.Collections.Generic;

namespace Phx.Components.Business;

public class GroupedLineObjects : IGroupedLineObjects, IShapePart
{
    #region Constructor

    /// <summary>
    ///     Initializes a new instance of <see cref="GroupedLineObjects"/> class.
    /// </summary>
    /// <param name="lineObjects">A collection of <see cref="ILineObject"/>s that is grouped.</param>
    /// <param name="repeatFactor">Specifies the number of repetitions.</param>
    public GroupedLineObjects(IList<ILineObject> lineObjects, ushort repeatFactor)
    {
        // Copies into a new list, so later adds or removes on the caller's list do not change this
        // group.
        ShapeParts = new List<IShapePart>(lineObjects);
        RepeatFactor = repeatFactor;
    }

    #endregion Constructor

    #region Properties

    public IList<IShapePart> ShapeParts { get; set; }
    public ushort RepeatFactor { get; set; }

    #endregion Properties

    #region OperatorOverloading

    public static bool operator ==(GroupedLineObjects first, GroupedLineObjects second)
    {
        if (first is null)
        {
            // Two null references count as equal; a null first operand against a non-null second
            // is unequal.
            return second is null;
        }

        return first.Equals(second);
    }

    public static bool operator !=(GroupedLineObjects first, GroupedLineObjects second)
    {
        if (first is null)
        {
            // Mirrors operator ==: with a null first operand, the result is true only when the
            // second is not null.
            return !(second is null);
        }

        return !first.Equals(second);
    }

    #endregion OperatorOverloading

    #region EqualsAndGetHashCode

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        // If obj is not a GroupedLineObjects, the as-cast yields null and LineObjectsEqual returns
        // false, so the cast to IGroupedLineObjects is never reached for foreign types.
        if (obj == null || LineObjectsEqual(obj as GroupedLineObjects) is false || RepeatFactor != ((IGroupedLineObjects)obj).RepeatFactor)
        {
            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    ///     Checks if the ShapeParts of two GroupedLineObjects are equal
    /// </summary>
    /// <param name="groupedLineObjects">the GroupedLineObjects</param>
    private bool LineObjectsEqual(GroupedLineObjects groupedLineObjects)
    {
        if (groupedLineObjects is null)
        {
            return false;
        }

        if (ShapeParts == null && groupedLineObjects.ShapeParts == null)
        {
            return true;
        }

        // compares each current LineObject with the corresponding LineObject from param
        if (ShapeParts != null && groupedLineObjects.ShapeParts != null)
        {
            if (ShapeParts.Count != groupedLineObjects.ShapeParts.Count)
            {
                return false;
            }

            for (int i = 0; i < ShapeParts.Count; i++)
            {
                // Comparison is positional: groups holding the same parts in a different order are
                // unequal, e.g. [A, B] against [B, A] fails at index 0.
                if (ShapeParts[i] is LineObject && groupedLineObjects.ShapeParts[i] is LineObject)
                {
                    if (ShapeParts[i] as LineObject != groupedLineObjects.ShapeParts[i] as LineObject)
                    {
                        return false;
                    }
                }
                else if (ShapeParts[i] is GroupedLineObjects && groupedLineObjects.ShapeParts[i] is GroupedLineObjects)
                {
                    // Nested groups are compared with this type's operator, which calls Equals
                    // again, so equality recurses through every nesting level.
                    if (ShapeParts[i] as GroupedLineObjects != groupedLineObjects.ShapeParts[i] as GroupedLineObjects)
                    {
                        return false;
                    }
                }
                else
                {
                    // Parts of different kinds at the same index, or parts that are neither
                    // LineObject nor GroupedLineObjects, make the groups unequal.
                    return false;
                }
            }

            return true;
        }

        // Reached when exactly one of the two part lists is null.
        return false;
    }

    #endregion EqualsAndGetHashCode
}
