using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
	/// <inheritdoc cref="IControlDataItemPresserFootEViewModel"/>
	public class ControlDataItemPresserFootEViewModel : ControlDataRepositoryItem<IControlDataPresserFootERw>, IControlDataItemPresserFootEViewModel
	{
		#region private fields

		/// <summary>
		/// The backing field for the property <see cref="IsSystemSideKindVisible"/>.
		/// </summary>
		private bool isSystemSideKindVisible = true;

		#endregion private fields

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemPresserFootEViewModel"/> class.
		/// </summary>
		public ControlDataItemPresserFootEViewModel(IControlDataPresserFootERw controlData)
			: base(controlData)
		{
			// The display text is set first, and then the indicator text is built from the current
			// type kind and system side.
			SetLanguageDependentProperties();
			SetFixedProperties();
		}

		/// <inheritdoc/>
		public IPresserFootSystemSideKindViewModel PresserFootSystemSideKindViewModel => ViewModel.Factory.GetPresserFootSystemSideKindViewModel();

		/// <inheritdoc/>
		public IPresserFootTypeKindViewModel PresserFootTypeKindViewModel => ViewModel.Factory.GetPresserFootTypeKindViewModel();

		/// <inheritdoc/>
		public bool IsSystemSideKindVisible
		{
			get => isSystemSideKindVisible;
			internal set
			{
				// When the value is unchanged, this returns early, so the indicator is not rebuilt
				// and no change notification is raised.
				if (isSystemSideKindVisible == value)
				{
					return;
				}

				isSystemSideKindVisible = value;
				// The visibility decides whether the system side is shown in the indicator, so the
				// indicator is rebuilt before listeners are notified.
				SetFixedProperties();
				OnAutoPropertyChanged(nameof(IsSystemSideKindVisible));
			}
		}

		/// <inheritdoc/>
		public PresserFootTypeKind? PresserFootTypeKind
		{
			get => ControlData.PresserFootType;
			set
			{
				// A null value is ignored, and the stored type kind is kept.
				if (value is null)
				{
					return;
				}

				if (ControlData.PresserFootType != value)
				{
					ControlData.SetPresserFootType((PresserFootTypeKind)value);
					SetFixedProperties();
					OnAutoPropertyChanged(nameof(PresserFootTypeKind));
				}
			}
		}

		/// <inheritdoc/>
		public PresserFootSystemSide? PresserFootSystemSide
		{
			get => ControlData.SystemSide;
			set
			{
				// A null value is ignored, and the stored system side is kept.
				if (value is null)
				{
					return;
				}

				if (PresserFootSystemSide != value)
				{
					ControlData.SetSystemSide((PresserFootSystemSide)value);
					SetFixedProperties();
					OnAutoPropertyChanged(nameof(PresserFootSystemSide));
				}
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetFixedProperties()
		{
			// The indicator text starts again from "E" on every call, so repeated rebuilds never
			// pile up suffixes. The type-kind suffix is added first, then the side suffix.
			IndicatorText = "E";
			IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootTypeEOn;

			AddPresserFootTypeKindToIndicatorText(PresserFootTypeKind);
			AddPresserFootSystemSideToIndicatorText(PresserFootSystemSide);
		}

		/// <inheritdoc/>
		protected sealed override void SetLanguageDependentProperties()
		{
			DisplayText = Translation["ViewModelFacory_Text_CdPresserFootKnitInPresserFootOn"].ToString();
		}

		#region private methods

        /// <summary>
        /// Adds the type kind of the given presser foot to the indicator text of the current presser foot.
        /// </summary>
        /// <param name="presserFootTypeKind">The given presser foot type kind.</param>
		private void AddPresserFootTypeKindToIndicatorText(PresserFootTypeKind? presserFootTypeKind)
		{
			// If no entry matches, including when the type kind is null, the text stays at its
			// current value. Entries with a null value never match.
			var selectedPresserFootTypeKind = PresserFootTypeKindViewModel.Items.FirstOrDefault(m => m.Value is not null && m.Value.Equals(presserFootTypeKind));
			if (selectedPresserFootTypeKind != null)
			{
				IndicatorText += selectedPresserFootTypeKind.IndicatorText;
			}
		}

        /// <summary>
        /// Adds the system side of the given presser foot to the indicator text of the current presser foot.
        /// </summary>
        /// <param name="presserFootSystemSide">The given presser foot side.</param>
		private void AddPresserFootSystemSideToIndicatorText(PresserFootSystemSide? presserFootSystemSide)
		{
			// When the system side is hidden, it adds nothing to the indicator.
			if (!IsSystemSideKindVisible)
			{
				return;
			}

			// Only the first matching entry is used.
			var selectedSystemSide = PresserFootSystemSideKindViewModel.Items.FirstOrDefault(m => m.Value.Equals(presserFootSystemSide));
			if (selectedSystemSide != null)
			{
				IndicatorText += selectedSystemSide.IndicatorText;
			}
		}

		#endregion private methods
	}
}
