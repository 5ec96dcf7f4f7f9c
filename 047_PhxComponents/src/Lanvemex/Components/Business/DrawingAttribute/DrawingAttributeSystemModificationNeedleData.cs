/*
 * Carries the front and rear system modification kinds plus a delete flag for a needle, with
 * cloning and value equality over those three properties.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using System.Diagnostics;

namespace Phx.Components.Business.DrawingAttribute;

[DebuggerDisplay("SystemModificationAttribute = [Front={Front}, Rear={Rear}] DoDelete={DoDelete}")]
internal class DrawingAttributeSystemModificationNeedleData : IDrawingAttributeSystemModificationNeedleData
{
    /// <inheritdoc />
    public bool DoDelete { get; set; }

    /// <inheritdoc />
    public SystemModificationKind Front { get;  set; }

    /// <inheritdoc />
    public SystemModificationKind Rear { get; set; }

    /// <inheritdoc />
    public object Clone()
    {
        // Shallow copy of the three auto-properties.
        return this.MemberwiseClone();
    }

    /// <inheritdoc />
    public override bool Equals(object value)
    {
        if (value == null)
        {
            return false;
        }

        if (ReferenceEquals(this, value))
        {
            return true;
        }

        // Requires the exact runtime type, so an instance of a derived type never compares equal
        // to this one.
        if (value.GetType() != typeof(DrawingAttributeSystemModificationNeedleData))
        {
            return false;
        }

        return this.Equals((DrawingAttributeSystemModificationNeedleData)value);
    }

    /// <inheritdoc />
    public bool Equals(DrawingAttributeSystemModificationNeedleData other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other.Front == this.Front && other.Rear == this.Rear && other.DoDelete.Equals(this.DoDelete);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Combines the three values with multiplier 397; for example, DoDelete true (hash 1),
        // Front 2 and Rear 3 give 1*397 ^ 2 = 399, then 399*397 = 158403, then ^ 3 = 158400. The
        // byte casts keep only the low eight bits of each kind.
        return (((this.DoDelete.GetHashCode() * 397) ^ (byte)this.Front) * 397) ^ (byte)this.Rear;
    }
}
