/*
 * Read-only collection of print keys, given as a Key16 array with a Count method.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataSintralPrint : IControlDataBase
    {
        Key16[] Keys { get; }

        int Count();

        IControlDataSintralPrintRw GetWriteable();
    }

}
