using Phx.Components.Data.PatternData;


namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Reading version of control data that represent a control data for initial a function
    /// </summary>
    public interface IControlDataSintralFunction : IControlDataBase
    {
        /// <summary>
        /// Key16 of the Sintral function started on this row; null means the row starts none.
        /// </summary>
        Key16? Key { get; }

        IControlDataSintralFunctionRw GetWriteable();

    }

}
