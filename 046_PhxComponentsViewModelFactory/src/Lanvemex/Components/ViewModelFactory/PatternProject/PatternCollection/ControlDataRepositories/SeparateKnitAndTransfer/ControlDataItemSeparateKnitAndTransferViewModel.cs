using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer
{
	#region Interface

	#endregion

	/// <summary>
	/// Separate knit and transfer control data ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepositoryItem{IControlDataSeparateKnitAndTransfer}"/> 
	/// <seealso cref="IControlDataItemSeparateKnitAndTransferViewModel"/>
	public class ControlDataItemSeparateKnitAndTransferViewModel : ControlDataRepositoryItem<IControlDataSeparateKnitAndTransferRw>, IControlDataItemSeparateKnitAndTransferViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemSeparateKnitAndTransferViewModel"/> class.
		/// </summary>
		/// <param name="controlData">The control data represented by the ViewModel.</param>
		public ControlDataItemSeparateKnitAndTransferViewModel(IControlDataSeparateKnitAndTransferRw controlData)
			: base(controlData)
		{
			#region Set language dependent properties

			// Neither method reads IsSeparation, so every item of this type shows the same label
			// and indicator whatever its value.
			SetLanguageDependentProperties();

			#endregion

			#region Set fixed properties

			SetFixedProperties();
	
			#endregion
		}

		#endregion

		#region Interface IControlDataItemSeparateKnitAndTransferViewModel

		/// <summary>
		/// More information: <see cref="IControlDataSeparateKnitAndTransferRw.IsSeparation"/>
		/// </summary>
		public bool? IsSeparation
		{
			get => ControlData.IsSeparation;
			set
			{
				// Null is ignored and an equal value raises no notification, so the separation
				// flag cannot be cleared to null here.
				if (value != null && ControlData.IsSeparation != value)
				{
					// The cast is valid only because null was excluded above.
					ControlData.SetIsSeparation((bool)value);
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the items necessary language dependent properties (e.g. necessary for views). If the item is to be used as a template for a new data item, the values of these properties are also set for the one to be created.
		/// </summary>
		protected sealed override void SetLanguageDependentProperties()
		{
			// The label comes from a symbol view menu entry, so changing that entry's text changes
			// this label too.
			DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdSeparateKnitAndTransfer].ToString();
		}

		/// <summary>
		/// Sets the items fixed properties (e.g. necessary for views). If the item is used to create a new data item, the values of these properties are also set for the new which are to be created.
		/// </summary>
		protected sealed override void SetFixedProperties()
		{
			// The indicator is always the text "1" on the transfer/casting-off combine "on"
			// colour, whatever the separation value.
			IndicatorText = "1";
			IndicatorColor = ApplicationSettings.DefaultColors.ColorCdTransferCastingOffCombine_On;
		}
		#endregion
	}
}
