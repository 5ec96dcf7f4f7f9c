/*
 * Read-only collection of row range mark keys, exposed as a Key16 array together with a Count
 * method.
 */
namespace Phx.Components.Data.PatternData.State
{
    public interface IControlDataRowRangeMarks : IControlDataBase
    {
        Key16[] Keys { get; }

        int Count();

        IControlDataRowRangeMarksRw GetWriteable();

    }
}
