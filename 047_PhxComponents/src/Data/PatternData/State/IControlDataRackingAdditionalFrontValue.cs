/*
 * Read-only additional front racking value, returned as a nullable sbyte that callers must check
 * for null.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRackingAdditionalFrontValue : IControlDataBase
    {
        sbyte? Value { get; }

        IControlDataRackingAdditionalFrontValueRw GetWriteable();
    }
}
