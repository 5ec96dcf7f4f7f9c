using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
	/// <inheritdoc cref="IControlDataItemPresserFootWViewModel"/>
	public class ControlDataItemPresserFootWViewModel : ControlDataRepositoryItem<IControlDataPresserFootWRw>, IControlDataItemPresserFootWViewModel
	{
		#region private fields

		/// <summary>
		/// The backing field for the property <see cref="IsSystemSideKindVisible"/>.
		/// </summary>
		private bool isSystemSideKindVisible = true;

		#endregion private fields

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemPresserFootWViewModel"/> class.
		/// </summary>
		public ControlDataItemPresserFootWViewModel(IControlDataPresserFootWRw controlData)
			: base(controlData)
		{
			// The display text is set first, then the indicator text is built from the current
			// type kind and system side.
			SetLanguageDependentProperties();
			SetFixedProperties();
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
		public IPresserFootSystemSideKindViewModel PresserFootSystemSideKindViewModel => ViewModel.Factory.GetPresserFootSystemSideKindViewModel();

		/// <inheritdoc/>
		public IPresserFootTypeKindViewModel PresserFootTypeKindViewModel => ViewModel.Factory.GetPresserFootTypeKindViewModel();

		/// <inheritdoc/>
		public bool IsSystemSideKindVisible
		{
			get => isSystemSideKindVisible;
			internal set
			{
				// When the value is unchanged, this returns early, so there is no rebuild and no
				// change notification.
				if (isSystemSideKindVisible == value)
				{
					return;
				}

				isSystemSideKindVisible = value;
				// The visibility controls the side suffix, so the indicator is rebuilt before
				// notifying.
				SetFixedProperties();
				OnAutoPropertyChanged(nameof(IsSystemSideKindVisible));
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetFixedProperties()
		{
			// The indicator text restarts from "W" on every call, so suffixes never accumulate.
			// The type kind is added first, then the side.
			IndicatorText = "W";
			IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootTypeWOn;

			AddPresserFootTypeKindToIndicatorText(PresserFootTypeKind);
			AddPresserFootSystemSideToIndicatorText(PresserFootSystemSide);
		}

		/// <inheritdoc/>
		protected sealed override void SetLanguageDependentProperties()
		{
			DisplayText = Translation["ViewModelFacory_Text_CdPresserFootTypeWOn"].ToString();
		}

		#region private methods

		/// <summary>
		/// Adds the type kind of the given presser foot to the indicator text of the current presser foot.
		/// </summary>
		/// <param name="presserFootTypeKind">The given presser foot type kind.</param>
		private void AddPresserFootTypeKindToIndicatorText(PresserFootTypeKind? presserFootTypeKind)
		{
			// If nothing matches, including a null type kind, the indicator text is left as it is.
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
			// A hidden system side adds nothing to the indicator.
			if (!IsSystemSideKindVisible)
			{
				return;
			}

			// Only the first matching entry is appended.
			var selectedSystemSide = PresserFootSystemSideKindViewModel.Items.FirstOrDefault(m => m.Value.Equals(presserFootSystemSide));
			if (selectedSystemSide != null)
			{
				IndicatorText += selectedSystemSide.IndicatorText;
			}
		}

		#endregion private methods
	}
}
