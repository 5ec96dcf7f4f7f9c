/*
 * Editable rear racking setting. IsUnknown is the only member with a property setter. Value and
 * both instructions change only through Set methods that take non-null arguments.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.State
{
    [Guid("F8F0989E-15F1-4024-88D7-B17C7B921A41")]
    public interface IControlDataRackingRearValueRw : IControlDataBaseRw
    {
        sbyte? Value { get; }
        void SetValue(sbyte newValue);

        bool IsUnknown { get; set; } 

        bool IsAuto { get; }

        RackingMax? RackingMaxInstruction { get; }
        void SetRackingMaxInstruction(RackingMax newValue);

        RackingRelation? RackingRelationInstruction { get; }
        void SetRackingRelationInstruction(RackingRelation newValue);
    }
}
