/*
 * Read-only rear racking type as a nullable RackingTypeKind, with GetWriteable for changes.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRackingRearType : IControlDataBase
    {
        RackingTypeKind? RackingType { get; }

        IControlDataRackingRearTypeRw GetWriteable();
    }
}
