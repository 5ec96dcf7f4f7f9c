using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
	/// <summary>
	///     View model for item, that represent the knitting arrange element.
	/// </summary>
	// ReSharper disable once UnusedMember.Global
	public class SearchAndReplaceKnittingArrangeElementItemViewModel : BindingBase, IRepositoryItem
	{
		/// <summary>
		/// Only CanReplaceMultiple compares before storing; the other four setters raise a change
		/// notification even when the value is unchanged.
		/// </summary>
		private bool canReplaceColor;
		private bool canReplaceControlData;
		private bool canReplaceFormSymbols;
		private bool canReplaceMultiple;
		private bool canReplaceStitchLength;

		/// <summary>
		///     View model for item, that represent the knitting arrange element.
		/// </summary>
		/// <param name="moduleArrangementLocalViewModel">View model for knitting element.</param>
		public SearchAndReplaceKnittingArrangeElementItemViewModel(IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
		{
			// The wrapped element cannot be replaced later, so GetKey16 always reads the key of
			// this same element.
			ModuleArrangementLocalViewModel = moduleArrangementLocalViewModel;
		}

		/// <summary>
		///     Get key 16.
		/// </summary>
		/// <returns>Key 16.</returns>
		public Key16 GetKey16()
		{
			return ModuleArrangementLocalViewModel.Key;
		}

		/// <summary>
		///     Can replace color checkbox.
		/// </summary>
		public bool CanReplaceColor
		{
			get { return canReplaceColor; }
			set
			{
				canReplaceColor = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		///     Can replace control data checkbox.
		/// </summary>
		public bool CanReplaceControlData
		{
			get { return canReplaceControlData; }
			set
			{
				canReplaceControlData = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		///     Can replace form symbols checkbox.
		/// </summary>
		public bool CanReplaceFormSymbols
		{
			get { return canReplaceFormSymbols; }
			set
			{
				canReplaceFormSymbols = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		///     Can replace multiple checkbox.
		/// </summary>
		public bool CanReplaceMultiple
		{
			get { return canReplaceMultiple; }
			set
			{
				// An unchanged value returns early, so the selected-item refresh and the
				// notification run only on a real change.
				if (CanReplaceMultiple != value)
				{
					canReplaceMultiple = value;
					UpdateSearchConstraint();
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		///     Can replace stitch length checkbox.
		/// </summary>
		public bool CanReplaceStitchLength
		{
			get { return canReplaceStitchLength; }
			set
			{
				canReplaceStitchLength = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		///     View model for knitting element.
		/// </summary>
		public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; }

		/// <summary>
		///     Parent search and replace constraint view model.
		/// </summary>
		public SearchOrReplaceConstraintViewModel? SearchOrReplaceConstraintViewModel { get; set; }

		/// <summary>
		///     Change language at depended visible texts.
		/// </summary>
		public void ChangeLanguage()
		{
			OnAllPropertiesChanged();
		}

		private void UpdateSearchConstraint()
		{
			// Refresh only when a parent constraint is attached and this item is its selected
			// item; otherwise the parent is not touched.
			if (this.SearchOrReplaceConstraintViewModel != null && this.SearchOrReplaceConstraintViewModel.SelectedItem == this)
			{
				this.SearchOrReplaceConstraintViewModel.ForceUpdateSelectedItem();
			}
		}
	}
}
