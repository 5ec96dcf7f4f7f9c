/*
 * Read-only presser-foot control data with a nullable type and system side, the same members as
 * the E variant.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataPresserFootW : IControlDataBase
    {
        PresserFootTypeKind? PresserFootType { get; }
        PresserFootSystemSide? SystemSide { get; }

        IControlDataPresserFootWRw GetWriteable();
    }
}
