/*
 * Declares the node view model of a racking-correction table item, with every value nullable.
 * Corrections, directions and overracking cover the rear needle bed and four additional-bed
 * positions: rear, front, left and right. Speeds cover the rear needle bed and the additional
 * rear, front and divided positions. Each direction also has a read-only item view model. Range
 * limits are read-only, and NodeChanged reports a node properties value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
	public interface ITableItemNodeRackingCorrectionViewModel : ITableItemNodeBaseViewModel<ITableItemRefNodeRackingCorrection>
	{
		/// <summary>
		/// Corrections are sbyte, so each value lies in -128..127 when set.
		/// </summary>
		sbyte? CorrectionNeedleBedRear { get; set; }

		sbyte? CorrectionAdditionalBedRear { get; set; }

		sbyte? CorrectionAdditionalBedFront { get; set; }
		
		sbyte? CorrectionAdditionalBedLeft { get; set; }
		
		sbyte? CorrectionAdditionalBedRight { get; set; }

		DirectionType? DirectionNeedleBedRear { get; set; }

		DirectionType? DirectionAdditionalBedRear { get; set;  }

		DirectionType? DirectionAdditionalBedFront { get; set; }

		DirectionType? DirectionAdditionalBedLeft { get; set; }

		DirectionType? DirectionAdditionalBedRight { get; set; }

		/// <summary>
		/// Get-only item view models, one for each nullable direction declared above.
		/// </summary>
		IDirectionTypeItemViewModel DirectionNeedleBedRearViewModel { get; }

		IDirectionTypeItemViewModel DirectionAdditionalBedRearViewModel { get; }

		IDirectionTypeItemViewModel DirectionAdditionalBedFrontViewModel { get; }

		IDirectionTypeItemViewModel DirectionAdditionalBedLeftViewModel { get; }

		IDirectionTypeItemViewModel DirectionAdditionalBedRightViewModel { get; }

		/// <summary>
		/// Speeds are unsigned bytes, 0..255, and use Divided where the other groups use Left and
		/// Right.
		/// </summary>
		byte? SpeedNeedleBedRear { get; set; }

		byte? SpeedAdditionalBedRear { get; set; }

		byte? SpeedAdditionalBedFront { get; set; }

		byte? SpeedAdditionalBedDivided { get; set; }

		sbyte? OverrackingNeedleBedRear { get; set; }

		sbyte? OverrackingAdditionalBedRear { get; set; }

		sbyte? OverrackingAdditionalBedFront { get; set; }

		sbyte? OverrackingAdditionalBedLeft { get; set; }

		sbyte? OverrackingAdditionalBedRight { get; set; }

		/// <summary>
		/// Both correction limits are unsigned ushort values, while the overracking minimum below
		/// is a short and so can be negative.
		/// </summary>
		ushort ValueRangeMaximumCorrection { get; }

		ushort ValueRangeMinimumCorrection { get; }

		ushort ValueRangeMaximumOverracking { get; }

		short ValueRangeMinimumOverracking { get; }

		/// <summary>
		/// Read-only and uint, wider than the ushort VciIndex on the item view model.
		/// </summary>
		uint? VciIndexSortable { get; }

		event EventHandler<EventArgs<TableItemRefNodeRackingCorrectionProperties>> NodeChanged;
	}
}
