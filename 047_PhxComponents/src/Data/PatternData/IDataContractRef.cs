namespace Phx.Components.Data.PatternData;

/// <summary>
/// Common interface for all container classes having references which needs to be processed after load
/// </summary>
public interface IDataContractRef : IDataContract
{
    /// <summary>
    /// Undoes / Redoes a change
    /// </summary>
    void Process(IDataTaskRef dataTaskRef, ProcessType processType);
}
