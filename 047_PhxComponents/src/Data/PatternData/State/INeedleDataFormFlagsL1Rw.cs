/*
 * Writable counterpart of INeedleDataFormFlagsL1. Besides the FormFlags members inherited from
 * INeedleDataBaseRw<FormFlags>, it declares per-cell methods that each take a cell index and add
 * or remove one named form flag, mostly in Add/Remove pairs.
 */
namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Interface representing a writable copy of the <see cref="INeedleDataFormFlagsL1"/>.
/// </summary>
public interface INeedleDataFormFlagsL1Rw : INeedleDataBaseRw<FormFlags> {
	#region Methods

	void AddGore(int index);
	void RemoveGore(int index);
	void AddDockingLeft(int index);
	void RemoveDockingLeft(int index);
	void AddDockingRight(int index);
	void RemoveDockingRight(int index);
	/// <summary>
	/// This and the other plural Remove members have no matching Add member.
	/// </summary>
	void RemoveDockings(int index);
	void AddSuspendUp(int index);
	void RemoveSuspendUp(int index);
	void AddSuspendDown(int index);
	void RemoveSuspendDown(int index);
	void RemoveSuspends(int index);
	void AddSeparation(int index);
	void RemoveSeparation(int index);
	void AddKnitThroughNeckLeft(int index);
	void RemoveKnitThroughNeckLeft(int index);
	void AddKnitThroughNeckRight(int index);
	void RemoveKnitThroughNeckRight(int index);
	void RemoveKnitThroughNecks(int index);

	#endregion
}
