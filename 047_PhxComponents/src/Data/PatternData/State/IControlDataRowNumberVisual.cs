/*
 * Read-only flag telling whether a row is a design row. This interface declares no GetWriteable of
 * its own.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRowNumberVisual : IControlDataBase
    {
        bool IsDesignRow { get; }
    }
}
