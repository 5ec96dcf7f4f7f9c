/*
 * Read-only view of presser-foot control data whose type and system side are each nullable.
 */
namespace Phx.Components.Data.PatternData.State 
{
    public interface IControlDataPresserFootE : IControlDataBase
    {
        PresserFootTypeKind? PresserFootType { get; }
        PresserFootSystemSide? SystemSide { get; }

        IControlDataPresserFootERw GetWriteable();
    }
}
