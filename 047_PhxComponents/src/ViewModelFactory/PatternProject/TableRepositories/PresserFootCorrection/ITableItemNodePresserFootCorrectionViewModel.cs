using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection
{
	/// <summary>Interface for presser foot correction table item view model.</summary>
	public interface ITableItemNodePresserFootCorrectionViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodePresserFootCorrection>
	{
		/// <summary>
		/// Event that indicates that a node with a key (ref item) was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefNodePresserFootCorrectionProperties>>? NodeChanged;

		/// <summary>Gets or sets the W presser foot down correction nic32.</summary>
		public double? WPresserFootDownCorrectionNic32 { get; set; }

		/// <summary>Gets or sets the W presser foot up correction nic32.</summary>
		public double? WPresserFootUpCorrectionNic32 { get; set; }

		/// <summary>Gets or sets the E presser foot down correction nic32.</summary>
		public double? EPresserFootDownCorrectionNic32 { get; set; }

		/// <summary>Gets or sets the E presser foot up correction nic32.</summary>
		public double? EPresserFootUpCorrectionNic32 { get; set; }

		/// <summary>Gets the minimum value of the range.</summary>
		public short ValueRangeMinimumWPresserFootDownCorrectionNic32 { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public short ValueRangeMaximumWPresserFootDownCorrectionNic32 { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public short ValueRangeMinimumWPresserFootUpCorrectionNic32 { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public short ValueRangeMaximumWPresserFootUpCorrectionNic32 { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public short ValueRangeMinimumEPresserFootDownCorrectionNic32 { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public short ValueRangeMaximumEPresserFootDownCorrectionNic32 { get; }

		/// <summary>Gets the minimum value of the range.</summary>
		public short ValueRangeMinimumEPresserFootUpCorrectionNic32 { get; }

		/// <summary>Gets the maximum value of the range.</summary>
		public short ValueRangeMaximumEPresserFootUpCorrectionNic32 { get; }

		/// <summary>Gets the esci index sortable.</summary>
		public uint? EsciIndexSortable { get; }
	}
}
