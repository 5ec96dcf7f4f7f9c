/*
 * Wraps an IMcAttribClampItem as a read-only binding object, forwarding nearly every property to
 * the wrapped item. It adds a Description text built from the left and right clamp position
 * counts. Description is built on the first read and cached in a field, so later changes of the
 * wrapped item do not alter it.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.IMcViewModels
{
	public class MachineAttribClampItemViewModel : BindingBase
	{
		#region instance fields
		private string
			description =
				string.Empty;

		/// <summary>
		/// Each forwarding property reads this item on every access; only Description keeps its own
		/// copy.
		/// </summary>
		private readonly IMcAttribClampItem machineAttribClampItem;
		#endregion

		#region constructors
		public MachineAttribClampItemViewModel(IMcAttribClampItem machineAttribClampItem)
		{
			this.machineAttribClampItem = machineAttribClampItem;
		}
		#endregion

		#region properties
		public string Comment => machineAttribClampItem.Comment;

		public int ConfigID => machineAttribClampItem.ConfigID;

		public int CountClampPosLeft => machineAttribClampItem.CountClampPosLeft;

		public int CountClampPosRight => machineAttribClampItem.CountClampPosRight;

		public int CountYcTracks => machineAttribClampItem.CountYcTracks;

		public string Description
		{
			get
			{
				// An empty field means the text is not built yet; every branch below sets a
				// non-empty text, so it is built once.
				if(string.IsNullOrEmpty(description))
				{
					int clampLeft = CountClampPosLeft;
					int clampRight = CountClampPosRight;
					int clampLeftWithoutSupportedClamps = machineAttribClampItem.CountClampPosLeftWithoutSupportedClamps();
					int clampRightWithoutSupportedClamps = machineAttribClampItem.CountClampPosRightWithoutSupportedClamps();


					// The collection clamp flag takes precedence over every count-based format.
					if(CollectionClamp)
					{
						description = $"[C]-[C]";
					}
					else if(UseOnlyEverySecondClamp)
					{
						// Each side shows its total and the usable half, e.g. 10 left and 8 right
						// give "10/5 - 8/4". A side with zero shows only its count, e.g. 0 and 8
						// give "0 - 8/4". Integer division rounds down, so 7 gives 7/3.
						if(CountClampPosLeft == 0)
						{
							description = $"{clampLeft} - {clampRight}/{clampRight / 2}";
						}
						else if(clampRight == 0)
						{
							description = $"{clampLeft}/{clampLeft / 2} - {clampRight}";
						}
						else
						{
							description = $"{clampLeft}/{clampLeft / 2} - {clampRight}/{clampRight / 2}";
						}
					}
					else if(clampLeft != clampLeftWithoutSupportedClamps || clampRight != clampRightWithoutSupportedClamps)
					{
						description = $"{clampLeft}";

						if(clampLeftWithoutSupportedClamps < clampLeft && clampLeftWithoutSupportedClamps > 0)
						{
							description += $"({clampLeftWithoutSupportedClamps})";
						}

						description += " - ";
						description += $"{clampRight}";

						if(clampRightWithoutSupportedClamps < clampRight && clampRightWithoutSupportedClamps > 0)
						{
							description += $"({clampRightWithoutSupportedClamps})";
						}
					}
					else
					{
						description = $"{clampLeft} - {clampRight}";
					}
				}

				return description;
			}
		}
		      
		public double DistanceBetweenClampPos => machineAttribClampItem.DistanceBetweenClampPos;

		public double DistanceCatchhook1Clamp1 => machineAttribClampItem.DistanceCatchhook1Clamp1;
		public double DistanceClampToOuterNeedle => machineAttribClampItem.DistanceClampToOuterNeedle;
		public bool IsMotorDrivenClamp => machineAttribClampItem.IsMotorDrivenClamp;
		public int MaxCountYcPerTrack => machineAttribClampItem.MaxCountYcPerTrack;
		public int MotorClampPosLeft => machineAttribClampItem.MotorClampPosLeft;
		public int MotorClampPosRight => machineAttribClampItem.MotorClampPosRight;
		public int PositionCatchhook2 => machineAttribClampItem.PositionCatchhook2;
		public StrokeClampType StrokeClampSettingsID => machineAttribClampItem.StrokeClampSettingsID;
		public bool UseOnlyEverySecondClamp => machineAttribClampItem.UseOnlyEverySecondClamp;
		public bool CollectionClamp => machineAttribClampItem.CollectionClamp;
		#endregion
	}
}
