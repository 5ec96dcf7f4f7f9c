using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Infrastructure;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke
{
	#region Interface

	#endregion

	/// <summary>
	/// Stroke control data ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepositoryItem{IControlDataStroke}"/>
	/// <seealso cref="IControlDataItemStrokeViewModel"/>
	public class ControlDataItemStrokeViewModel : ControlDataRepositoryItem<IControlDataStrokeRw>, IControlDataItemStrokeViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemStrokeViewModel"/> class.
		/// </summary>
		/// <param name="controlData">The control data represented by the ViewModel.</param>
		public ControlDataItemStrokeViewModel(IControlDataStrokeRw controlData)
			: base(controlData)
		{
			#region Set language dependent properties

			// Display text is set before the fixed properties, and both depend on
			// StrokeInstruction read through ControlData.
			SetLanguageDependentProperties();

			#endregion

			#region Set fixed properties

			SetFixedProperties();

			#endregion
		}

		#endregion

		#region Interface IControlDataItemStrokeViewModel

		/// <summary>
		/// More information: <see cref="IControlDataStrokeRw.StrokeInstruction"/>
		/// </summary>
		public IControlDataEnums.Stroke? StrokeInstruction
		{
			get => ControlData.StrokeInstruction;
			set
			{
				// Null is ignored and an unchanged value raises no notification, so the stroke can
				// never be cleared through this setter.
				if (value != null && ControlData.StrokeInstruction != value)
				{
					ControlData.SetStrokeInstruction((IControlDataEnums.Stroke)value);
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
			string entry = string.Empty;

			// A null or unlisted stroke leaves the entry empty, and the translation is then looked
			// up with an empty key.
			switch(this.StrokeInstruction)
			{
				case IControlDataEnums.Stroke.End:
					entry = LanguageStrings.StrokeEndControlDataStrokeContext;
					break;
				case IControlDataEnums.Stroke.Start:
					entry = LanguageStrings.StrokeStartControlDataStrokeContext;
					break;
			}

			DisplayText = Translation[entry].ToString();
		}

		/// <summary>
		/// Sets the items fixed properties (e.g. necessary for views). If the item is used to create a new data item, the values of these properties are also set for the new which are to be created.
		/// </summary>
		protected sealed override void SetFixedProperties()
		{
			// Only the two stroke states get an icon and a colour; anything else is shown as a "-"
			// text indicator on white.
			switch (StrokeInstruction)
			{
				case IControlDataEnums.Stroke.End:
					IndicatorIconResource = "StrokeEndCd16";
					// The white icon is the base name plus "_White", e.g. "StrokeEndCd16_White".
					IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorCdStrokeEnd;
					break;
				case IControlDataEnums.Stroke.Start:
					IndicatorIconResource = "StrokeBeginCd16";
					IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorCdStrokeBegin;
					break;
				default:
					// The default branch sets no icon resources, so they keep whatever the base
					// class holds.
					IndicatorText = "-";
					IndicatorColor = System.Windows.Media.Colors.White;
					break;
			}
		}
		#endregion
	}
}
