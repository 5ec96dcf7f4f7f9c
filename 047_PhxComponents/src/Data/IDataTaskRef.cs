/*
 * Generic task reference pairing an old and a new value of T.
 */
namespace Phx.Components.Data;

public interface IDataTaskRef<T> : IInternalDataTaskRef, Phx.Components.Data.PatternData.IDataTaskRef, ITaskItemBase
{
	T OldValue { get; set; }

	T NewValue { get; set; }
}
