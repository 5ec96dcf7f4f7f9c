/*
 * Read-only presser-foot control data holding one nullable instruction. GetWriteable gives the
 * editable form.
 */
namespace Phx.Components.Data.PatternData.State 
{
    public interface IControlDataPresserFootS : IControlDataBase
    {
        PresserFootS? PresserFootInstruction { get; }

        IControlDataPresserFootSRw GetWriteable();
    }
}
