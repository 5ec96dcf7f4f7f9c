using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data;

/// <summary>Eine Taskreferenz einer DataContract Änderung.</summary>
public class DataTaskRef<T> : IDataTaskRef<T>, IInternalDataTaskRef
{
    /// <param name="dataObject">DataContractRef</param>
    /// <param name="oldValue">Objekt oder Wert vor der Änderung</param>
    /// <param name="newValue">Objekt oder Wert nachder Änderung</param>
    /// <param name="property">Property des DataContracts, welches diese Task adressiert</param>
    /// <param name="transactionClient">TransactionClient, zu welchem diese Task gehört</param>
    public DataTaskRef(IDataContractRef dataObject, T oldValue, T newValue, Enum property, ITransactionClient transactionClient = null)
    {
        this.Object = dataObject;
        this.OldValue = oldValue;
        this.NewValue = newValue;
        this.Property = property;
        this.TransactionClient = transactionClient;
    }

    /// <summary>Gibt den Typ des 'OldValue' und 'NewValue' Properties zurück.</summary>
    public Type GetTypeOf()
    {
        // Returns the static type argument, not the runtime type of the stored values, so it stays
        // usable when both values are null.
        return typeof(T);
    }

    /// <summary>DataContractRef</summary>
    public IDataContractRef Object { get; set; }

    /// <summary>Objekt oder Wert vor der Änderung</summary>
    public T OldValue { get; set; }

    /// <summary>Objekt oder Wert nachder Änderung</summary>
    public T NewValue { get; set; }

    /// <summary>Property des DataContracts, welches diese Task adressiert</summary>
    public Enum Property { get; set; }

    /// <summary>TransactionClient, zu welchem diese Task gehört.</summary>
    public ITransactionClient TransactionClient { get; set; }
}
