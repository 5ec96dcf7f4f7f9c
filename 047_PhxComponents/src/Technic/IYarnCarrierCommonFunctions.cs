using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Interface definition for common functions working with yarn carriers
	/// </summary>
	[Guid("78642D8A-3A8F-44A4-96C4-B6AE4656C31D")]
	public interface IYarnCarrierCommonFunctions
	{
		#region Properties
		/// <summary>
		/// Gets or sets the state data where the algorithm works inside.
		/// </summary>
		/// <value>The state data.</value>
		/// <seealso cref="Phx.Components.Data.PatternData.State.ISinglePatternStateDataBase"/>
		ISinglePatternStateDataBase StateData { get; set; }

		/// <summary>
		/// Gets or sets the error evidence message currently used.
		/// </summary>
		/// <value>The error evidence message.</value>
		EvidenceMessage ErrorEvidenceMessage { get; set; }
		#endregion

		#region YarnCarrierFunctions
		//--------------------------------------------------------------------------------------------------------------
		// Y A R N   C A R R I E R   F U N C T I O N S
		// ------------------------------------------------------------------------------------
		#region Yarn carrier functions
		/// <summary>
		/// calculates the yarn carriers, which were not moved in the non-knitting-block.
		/// </summary>
		/// <param name="fromRowIndex">From row index.</param>
		/// <param name="toRowIndex">To row index.</param>
		void CalculateYcNotMoved(int fromRowIndex, int toRowIndex);

		/// <summary>
		/// Finds the yarn carrier.
		/// </summary>
		/// <param name="rowIndex">Index of the row.</param>
		/// <param name="colorId">The color id.</param>
		/// <param name="rowFound">The row found.</param>
		/// <seealso cref="IControlDataYc"/>
		IControlDataYc FindYarnCarrier(int rowIndex, Key16 colorId, out IRowData rowFound);

		/// <summary>
		/// Moves the not moved yarn carriers in destRow.
		/// </summary>
		/// <param name="destRowIndex">Index of the destination row.</param>
		/// <param name="enableException">if set to <c>true</c> raise the BadYarnCarrierMoveException.</param>
		/// <exception cref="BadYarnCarrierMoveException"/>
		void UpdateNotMovedYarnCarriers(int destRowIndex, bool enableException = true);

		/// <summary>
		/// Moves back yarn carriers.
		/// </summary>
		/// <param name="operationMode">The operation mode.</param>
		/// <param name="fromRowIndex">From row index.</param>
		/// <param name="toRowIndex">To row index.</param>
		/// <param name="ignoreFloatLengthLimit">if set to <c>true</c> [ignore float length limit].</param>
		/// <param name="ycToProcess">The yc to process.</param>
		/// <param name="rowsInsertedByMoveBack">The rows inserted by move back.</param>
		/// <param name="rowIndexToSplit">Index of the row to split.</param>
		/// <param name="ycCausedSplit">The yc caused split.</param>
		/// <param name="overrunCalculator">The overrun calculator.</param>
		/// <exception cref="YarnCarrierCollisionException"/>
		bool MoveBackYarnCarriers(MoveBackYcMode operationMode, int fromRowIndex, int toRowIndex, bool ignoreFloatLengthLimit, Key16 ycToProcess, ref List<IRowData> rowsInsertedByMoveBack, out int rowIndexToSplit, out Key16 ycCausedSplit, IProcessUnitOverrunCalculator overrunCalculator = null);

		/// <summary>
		/// Moves back yarn carriers.
		/// </summary>
		/// <param name="operationMode">The operation mode.</param>
		/// <param name="rowsInsertedByMoveBack">The rows inserted by move back.</param>
		/// <exception cref="YarnCarrierCollisionException"/>
		bool MoveBackYarnCarriers(MoveBackYcMode operationMode, ref List<IRowData> rowsInsertedByMoveBack);

		/// <summary>
		/// Checks the plating colors.
		/// </summary>
		/// <param name="rowsToCheck">The rows to check.</param>
		/// <seealso cref="IRowData"/>
		void CheckPlatingColors(IEnumerable<IRowData> rowsToCheck);

		/// <summary>
		/// Inserts the autarkic movements caused by frequently colorchanges in section.
		/// </summary>
		/// <param name="rowsInserted">The rows inserted.</param>
		/// <param name="overrunCalculator">The overrun calculator.</param>
		/// <seealso cref="IRowData"/>
		void InsertAutarkicMovements(IEnumerable<IRowData> rowsInserted, IProcessUnitOverrunCalculator overrunCalculator);		
		#endregion
		#endregion
	}
}
