/*
 * Read-only additional rear racking value, returned as a nullable sbyte that callers must check
 * for null.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRackingAdditionalRearValue : IControlDataBase
    {
        sbyte? Value { get; }

        IControlDataRackingAdditionalRearValueRw GetWriteable();
    }
}
