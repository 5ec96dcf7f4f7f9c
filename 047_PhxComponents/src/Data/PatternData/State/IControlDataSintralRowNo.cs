/*
 * Read-only row number, held as a nullable int.
 */
using Phx.Components.Data.PatternData;


namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataSintralRowNo : IControlDataBase
    {
        int? Number { get; }

        IControlDataSintralRowNoRw GetWriteable();
    }

}
