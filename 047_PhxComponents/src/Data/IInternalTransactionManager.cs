/*
 * Extends the transaction manager interface with one readable and writable flag,
 * UseMergedTransaction.
 */
namespace Phx.Components.Data
{
    public interface IInternalTransactionManager : ITransactionManager
    {
        bool UseMergedTransaction
        {
            get;
            set;
        }
    }
}
