#region

using System.ComponentModel;
using Phx.Components.Data.PatternData;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Gibt eine Aufgabe stellvertretend für alle Aufgaben welche dem Daten-Item zugeordnet sind zurück ( für externe Logik )
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public interface IInternalDataTaskRef : IDataTaskRef
{
    /// <summary>
    ///     Der Client
    /// </summary>
    ITransactionClient TransactionClient
    {
        get;
        // The setter lets the transaction client be assigned or replaced after the reference
        // exists. EditorBrowsable(Never) keeps the whole interface out of IntelliSense listings.
        set;
    }
}
