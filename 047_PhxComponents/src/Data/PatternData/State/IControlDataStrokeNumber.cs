/*
 * Read-only stroke number, held as a nullable ushort in the range 0 to 65535.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataStrokeNumber : IControlDataBase
    {
        ushort? Number { get; }

        IControlDataStrokeNumberRw GetWriteable();
    }
}
