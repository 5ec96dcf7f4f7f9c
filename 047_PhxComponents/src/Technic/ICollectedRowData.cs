/*
 * Initialize binds a state and a single pattern; Update and Recalculate feed row data in, and the
 * getters return the current YD per track or YC by name or index.
 */
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Technic
{
	[Guid("7C5F6C83-9D5D-4D9B-8AF2-51020384CFD8")]
	public interface ICollectedRowData
	{
		void Initialize(IStateDataBase stateDataBase, ISinglePatternData singlePatternData);
		void Update(IRowData rowData);
		void Recalculate(int knitRow);
		void Reset();
		CollectedYD GetCurrentYD(int track);
		CollectedYC GetCurrentYC(string ycName);
		CollectedYC GetCurrentYC(int ycIndex);
		/// <summary>
		/// Snapshots are addressed by an integer index.
		/// </summary>
		void SaveState(int index);
		bool RestoreState(int index);
		void ReleaseSavedState(int index);
		void ReleaseAllSavedStates();
	}
}
