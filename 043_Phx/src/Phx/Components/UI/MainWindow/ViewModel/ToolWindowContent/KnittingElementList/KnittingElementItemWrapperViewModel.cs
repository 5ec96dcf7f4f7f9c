/*
 * Adapts one local module view model into an item of the knitting element list. Name and the
 * status flags are read from the module and its metadata on every access. Two subscriptions keep
 * bindings current: any module PropertyChanged re-raises every property, and a metadata Changed
 * event re-raises only the properties tied to the changed field. Clicking the item passes it to
 * the parent's global status handler. Marking it in global status also records it as the parent's
 * KnittingElementInGlobalStatus. Cleanup removes both subscriptions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;

[DebuggerDisplay("{DebuggerDisplay}")]
public class KnittingElementItemWrapperViewModel : KnittingElementWrapperViewModelBase, IMultiRenaming
{
	private bool isSelected;

	public IModuleLocalViewModel ModuleViewModelBase { get; }

	public string Name
	{
		get
		{
			return ModuleViewModelBase.Name;
		}
		set
		{
			// Blank or whitespace names are ignored. The new name is written to the metadata view
			// model, while reads go through ModuleViewModelBase.Name.
			if (Name != value && !string.IsNullOrWhiteSpace(value))
			{
				ModuleViewModelBase.MetaDataViewModel.Name = value;
				OnAutoPropertyChanged("Name");
			}
		}
	}

	public string DebuggerDisplay => Name + " KnittingElementItemWrapperViewModel";

	public bool CanBeRenamed => !ModuleViewModelBase.IsFirmware;

	/// <summary>
	/// Any non-zero check result counts as checked, but IsValid below needs a positive one, so a
	/// negative result is checked yet not valid.
	/// </summary>
	public bool IsChecked => ModuleViewModelBase.ModuleData.MetaData.ValidOfVersion != 0 /* other version: KnittingElementCheck.Nothing; here the check result is a number, 0 unchecked (as the knit explorer reads it) */;

	public bool IsFirmware => ModuleViewModelBase.IsFirmware;

	public bool IsOutOfDate => ModuleViewModelBase.ModuleData.MetaData.IsOutOfDate;

	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			if (IsSelected != value)
			{
				isSelected = value;
				OnAutoPropertyChanged("IsSelected");
			}
		}
	}

	public bool IsValid => ModuleViewModelBase.ModuleData.MetaData.ValidOfVersion > 0 /* other version: KnittingElementCheck.Nothing */;

	public bool ShowFabricThumbnailToolTip
	{
		get
		{
			// The tooltip needs both the general option to be on and a fabric thumbnail stream to
			// exist.
			if (ParentViewModel.GeneralOptionViewModel.ShowKnittingElementFabricThumbnail && ModuleViewModelBase.ThumbnailViewModel.FabricThumbnailStream != null)
			{
				return true;
			}
			return false;
		}
	}

	public KnittingElementListViewModel ParentViewModel { get; }

	/// <summary>
	/// A new validator with a single empty-value rule is built on each read.
	/// </summary>
	public Validator GroupNameValidation
	{
		get
		{
			Validator validator = new Validator();
			validator.AddRule(new DenyEmptyValueRule());
			return validator;
		}
	}

	public KnittingElementItemWrapperViewModel(KnittingElementListViewModel parentViewModel, IModuleLocalViewModel moduleLocalViewModel)
		: base(moduleLocalViewModel)
	{
		ParentViewModel = parentViewModel;
		ModuleViewModelBase = moduleLocalViewModel;
		ModuleViewModelBase.PropertyChanged += OnKnittingElementItemViewModelPropertyChanged;
		ModuleViewModelBase.MetaDataViewModel.Changed += OnLocalKnittingElementChanged;
	}

	[UsedImplicitly]
	public void OnClickHandler(object sender, MouseButtonEventArgs e)
	{
		// The parent's handler decides whether this module actually replaces the current drawing
		// attribute.
		ParentViewModel.GlobalStatusHandler.SetItemInGlobalStatus(this);
	}

	public void Cleanup()
	{
		ModuleViewModelBase.PropertyChanged -= OnKnittingElementItemViewModelPropertyChanged;
		ModuleViewModelBase.MetaDataViewModel.Changed -= OnLocalKnittingElementChanged;
	}

	public void ChangeLanguage()
	{
		// Re-raising Name and Translation makes bindings pick up text in the new language.
		OnPropertyChanged<string>(() => Name);
		OnPropertyChanged<TranslationDictionary>(() => Translation);
	}

	public override void SetGlobalStatus(bool value)
	{
		// Writes the base field directly and raises the notification itself. Only a true value
		// updates the parent's reference; false leaves whatever the parent holds.
		isInGlobalStatus = value;
		OnPropertyChanged<bool>(() => IsInGlobalStatus);
		if (value)
		{
			ParentViewModel.KnittingElementInGlobalStatus = this;
		}
	}

	internal bool GetIsReferenced()
	{
		// The module's own IsUsed flag is checked first; only if it is false is the project's
		// usage information queried by module key.
		if (ModuleViewModelBase.IsUsed)
		{
			return true;
		}
		return ParentViewModel.PatternProjectDataViewModel.PatternProjectData.UsedInformation.IsModuleUsed(ModuleViewModelBase.Key);
	}

	/// <summary>
	/// Which property changed is not examined, so any module change refreshes all bindings of this
	/// wrapper.
	/// </summary>
	private void OnKnittingElementItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		OnAllPropertiesChanged();
	}

	private void OnLocalKnittingElementChanged(object sender, EventArgs<ModuleMetaDataProperties> e)
	{
		// Metadata fields not listed here raise nothing.
		switch (e.Argument)
		{
		case ModuleMetaDataProperties.Name:
			OnPropertyChanged<string>(() => Name);
			break;
		case ModuleMetaDataProperties.IsOutOfDate:
			OnPropertyChanged<bool>(() => IsOutOfDate);
			break;
		case ModuleMetaDataProperties.ValidOfVersion:
			OnPropertyChanged<bool>(() => IsChecked);
			OnPropertyChanged<bool>(() => IsValid);
			break;
		}
	}
}
