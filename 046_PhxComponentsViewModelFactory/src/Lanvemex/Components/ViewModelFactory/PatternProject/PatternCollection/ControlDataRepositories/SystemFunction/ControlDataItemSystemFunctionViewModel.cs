/*
 * Wraps one system function control data object as a repository item view model that supplies
 * display text, indicator color and indicator icons for it. The constructor passes the data to the
 * base class and then runs the language and fixed property setters, and both choose their values
 * by switching on the current system function. The SystemFunction property reads straight through
 * to the wrapped data. On set, it writes only a non-null value that differs from the stored one,
 * and then raises a change notification.
 */
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Phx.Components.Infrastructure;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction
{
	#region Interface

	#endregion

	/// <summary>
	/// System function control data ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepositoryItem{ControlDataSystemFunction}"/>
	/// <seealso cref="IControlDataItemSystemFunctionViewModel"/>
	public class ControlDataItemSystemFunctionViewModel : ControlDataRepositoryItem<IControlDataSystemFunctionRw>, IControlDataItemSystemFunctionViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemSystemFunctionViewModel"/> class.
		/// </summary>
		/// <param name="controlData">The control data represented by the ViewModel.</param>
		public ControlDataItemSystemFunctionViewModel(IControlDataSystemFunctionRw controlData)
			: base(controlData)
		{
			#region Set language dependent properties

			// Both setters read ControlData.SystemFunction, so they must stay after the
			// base(controlData) call that hands over the wrapped data.
			SetLanguageDependentProperties();

			#endregion

			#region Set fixed properties

			SetFixedProperties();

			#endregion
		}

		#endregion

		#region Interface IControlDataItemSystemFunctionViewModel

		/// <summary>
		/// More information: <see cref="IControlDataSystemFunctionRw.SystemFunction"/>
		/// </summary>
		public SystemFunctionKind? SystemFunction
		{
			// Returns null when the wrapped data holds no system function; both property setters
			// rely on this through their null handling.
			get => ControlData.SystemFunction;
			set
			{
				// A null value is ignored, so this property can never clear the function. An equal
				// value is also ignored: assigning BindingThread while the data already holds
				// BindingThread writes nothing and raises no notification.
				if (value != null && ControlData.SystemFunction != value)
				{
					// The cast cannot fail here because null was excluded by the check above.
					ControlData.SetSystemFunction((SystemFunctionKind)value);
					// The notification is raised only after the data has been updated, so any
					// listener that reads SystemFunction in response sees the new value.
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the items properties (e.g. necessary for view). Properties which are fixed at the time of creation.
		/// If the item is used to create a new data item, the values of these properties are also set for the new which are to be created.
		/// </summary>
		protected sealed override void SetFixedProperties()
		{
			// These defaults, an empty text and a transparent color, are what remain when the data
			// holds no system function.
			IndicatorText = string.Empty;
			this.IndicatorColor = Colors.Transparent;

			if (ControlData.SystemFunction != null)
			{
				// The color table is indexed by the function kind; inside this branch the nullable
				// SystemFunction is known to be non-null.
				ApplicationSettings.DefaultColors.SystemFunctionColors systemFunctionColors = ApplicationSettings.DefaultColors.SystemFunction;
				this.IndicatorColor = systemFunctionColors[SystemFunction];


				// Most cases set a base icon name and derive the white variant by appending
				// "_White", so BindingThread gives "DevoreBindingThreadCd16" and
				// "DevoreBindingThreadCd16_White". A kind with no case here keeps whatever icon
				// resources it already had.
				switch (this.SystemFunction)
				{
					case SystemFunctionKind.BindingThread:
						this.IndicatorIconResource = "DevoreBindingThreadCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.MotifThread:
						this.IndicatorIconResource = "DevoreMotifThreadCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.HoldFrontDeep:
						this.IndicatorIconResource = "HoldingDeepFrontCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.HoldRearDeep:
						this.IndicatorIconResource = "HoldingDeepRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.HoldFrontAndRearDeep:
						this.IndicatorIconResource = "HoldingDeepFrontAndRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.SplitStitchFront:
						this.IndicatorIconResource = "StitchSplitCurveFrontCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.SplitStitchRear:
						this.IndicatorIconResource = "StitchSplitCurveRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.SplitStitchFrontAndRear:
						this.IndicatorIconResource = "StitchSplitCurveFrontAndRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.NkfFront:
						this.IndicatorIconResource = "TuckNonLoopSunkenFrontCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.NkfRear:
						this.IndicatorIconResource = "TuckNonLoopSunkenRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					case SystemFunctionKind.NkfFrontAndRear:
						this.IndicatorIconResource = "TuckNonLoopSunkenFrontAndRearCd16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
					// The three one-system Devoree kinds already name a "_White" resource, so the
					// same name is used for both the normal and the white icon.
					case SystemFunctionKind.DevoreeOneSystemFront:
						this.IndicatorIconResource = "DevoreeFront16_White";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource;
						break;
					case SystemFunctionKind.DevoreeOneSystemRear:
						this.IndicatorIconResource = "DevoreeRear16_White";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource;
						break;
					case SystemFunctionKind.DevoreeOneSystemFrontAndRear:
						this.IndicatorIconResource = "DevoreeFrontAndRear16_White";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource;
						break;
					// FlexPlyFrontAndRear reuses the Devoree front-and-rear base icon name and,
					// unlike the Devoree cases, gets its white variant by suffix.
					case SystemFunctionKind.FlexPlyFrontAndRear:
						this.IndicatorIconResource = "DevoreeFrontAndRear16";
						this.IndicatorWhiteIconResource = this.IndicatorIconResource + "_White";
						break;
				}
			}
		}

		/// <summary>
		/// Sets the necessary language properties (e.g. necessary for view)
		/// </summary>
		protected sealed override void SetLanguageDependentProperties()
		{
			// The entry stays empty when SystemFunction is null or has no case below, and the
			// empty key is then passed to Translation.
			string entry = string.Empty;

			switch (this.SystemFunction)
			{
				case SystemFunctionKind.BindingThread:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextBindingThread;
					break;
				case SystemFunctionKind.MotifThread:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextMotifThread;
					break;
				case SystemFunctionKind.HoldFrontDeep:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontDeep;
					break;
				case SystemFunctionKind.HoldRearDeep:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldRearDeep;
					break;
				case SystemFunctionKind.HoldFrontAndRearDeep:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontAndRearDeep;
					break;
				case SystemFunctionKind.SplitStitchFront:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFront;
					break;
				case SystemFunctionKind.SplitStitchRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchRear;
					break;
				case SystemFunctionKind.SplitStitchFrontAndRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFrontAndRear;
					break;
				case SystemFunctionKind.NkfFront:
					// The Nkf, Devoree and FlexPly kinds take their keys from the ControlDataComb
					// group of language strings, while the kinds above use the
					// ControlDataSystemFunction group.
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFront;
					break;
				case SystemFunctionKind.NkfRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfRear;
					break;
				case SystemFunctionKind.NkfFrontAndRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFrontAndRear;
					break;
				case SystemFunctionKind.DevoreeOneSystemFront:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFront;
					break;
				case SystemFunctionKind.DevoreeOneSystemRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemRear;
					break;
				case SystemFunctionKind.DevoreeOneSystemFrontAndRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFrontAndRear;
					break;
				case SystemFunctionKind.FlexPlyFrontAndRear:
					entry = LanguageStrings.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextFlexPlyFrontAndRear;
					break;
			}

			// The translation result is turned into text with ToString before it is stored as the
			// display text.
			DisplayText = Translation[entry].ToString();
		}

		#endregion
	}
}
