using System.Windows.Media;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType
{
	/// <summary>Represents the view model for one item of the <see cref="IControlDataItemRackingRearTypeViewModel"/> item.</summary>
	public class ControlDataItemRackingRearTypeViewModel : ControlDataRepositoryItem<IControlDataRackingRearTypeRw>, IControlDataItemRackingRearTypeViewModel
	{
		/// <summary>Initializes a new instance of the <see cref="ControlDataItemRackingRearTypeViewModel"/> class using the provided
		/// <see cref="IControlDataRackingRearTypeRw"/> interface, and maps from the interface to the corresponding properties of the current class.</summary>
		/// <param name="controlData">The instance of the <see cref="IControlDataRackingRearTypeRw"/> interface.</param>
		public ControlDataItemRackingRearTypeViewModel(IControlDataRackingRearTypeRw controlData)
			: base(controlData)
		{
			// Both setters run once here to build the texts and colour; the RackingType setter
			// refreshes them on a later type change.
			SetLanguageDependentProperties();
			SetFixedProperties();
		}

		#region Forwards To Model (Writable)

		/// <summary>Update or Get (RackingType) from the <see cref="IControlDataRackingRearTypeRw"/> property.</summary>
		public RackingTypeKind? RackingType
		{
			get
			{
				return ControlData.RackingType;
			}
			set
			{
				// Null is ignored, so the type can be replaced but never cleared through this
				// setter.
				if (value != null)
				{
					if (ControlData.RackingType != value)
					{
						ControlData.SetRackingType((RackingTypeKind)value);
						OnAutoPropertyChanged(nameof(RackingType));
						SetLanguageDependentProperties();
						SetFixedProperties();
					}
				}
			}
		}

		#endregion

		#region Internal

		/// <summary>
		/// Sets the translatable properties if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		protected sealed override void SetLanguageDependentProperties()
		{
			// If RackingType is null or matches no case, the empty symbol is looked up and the
			// display text is whatever the translation returns for it.
			var tSymbol = string.Empty;

			switch (RackingType)
			{
				case RackingTypeKind.Normal:
					tSymbol = "ViewModelFactory_ControlDataRackingTybe_RepositoryItemDisplayNameNormal";
					break;

				case RackingTypeKind.Transfer:
					tSymbol = "ViewModelFactory_ControlDataRackingTybe_RepositoryItemDisplayNameTransfer";
					break;

				case RackingTypeKind.Half:
					tSymbol = "ViewModelFactory_ControlDataRackingTybe_RepositoryItemDisplayNameHalf";
					break;
			}

			DisplayText = Translation[tSymbol].ToString();
		}

		/// <summary>
		/// Sets the non-translatable properties if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		protected sealed override void SetFixedProperties()
		{
			switch (RackingType)
			{
				case RackingTypeKind.Half:
					IndicatorText = "#";
					IndicatorColor = Color.FromRgb(145, 175, 205);
					break;

				case RackingTypeKind.Normal:
					IndicatorText = "N";
					IndicatorColor = Color.FromRgb(215, 230, 240);
					break;

				case RackingTypeKind.Transfer:
					IndicatorText = "U";
					IndicatorColor = Color.FromRgb(175, 205, 230);
					break;

				// Covers a null type and any enum member that has no case above.
				default:
					IndicatorText = "-";
					IndicatorColor = Colors.White;
					break;
			}
		}

		#endregion
	}
}
