/*
 * Read-only stroke instruction, a nullable IControlDataEnums.Stroke value.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataStroke : IControlDataBase
    {
        IControlDataEnums.Stroke? StrokeInstruction { get; }

        IControlDataStrokeRw GetWriteable();
    }
}
