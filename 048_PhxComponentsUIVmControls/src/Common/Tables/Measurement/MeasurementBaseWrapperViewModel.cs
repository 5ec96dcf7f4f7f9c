using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Base;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.ViewModelFactory.Base.Table.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement;

/// <summary>
/// Represents a measurement base continer view model for <see cref="TableMeasurementControl"/>.
/// </summary>
public abstract class MeasurementBaseWrapperViewModel : BindingBase, ICleanup, IDataGridDragDropItem, IChangeableColor
{
  private const double InchToCmFactor = 2.54;
  private const int DecimalPlacesForInch = 2;

  private bool isSelected;
  private bool isSelectedInternal;

  /// <summary>
  /// Returns the measurement base type.
  /// </summary>
  public abstract MeasurementBaseType MeasurementBaseType { get; }

  private bool isShownSubItems = true;
  private bool isVisible = true;

  /// <summary>
  /// Store the size specific view model portions.
  /// </summary>
  public ObservableCollection<SizeSpecificValuesViewModel> SizeSpecificValuesViewModelItems { get; } = new ObservableCollection<SizeSpecificValuesViewModel>();

  /// <summary>
  /// Initializes a new instance of the <see cref="MeasurementBaseWrapperViewModel"/> class.
  /// </summary>
  internal MeasurementBaseWrapperViewModel(TableMeasurementControlViewModel parentViewModel, ITableItemRefBaseViewModel itemViewModel)
  {
    ParentViewModel = parentViewModel;
    ItemViewModel = itemViewModel;
    // MeasurementBaseType is abstract and read here inside the base constructor. Derived classes
    // must return a constant that does not depend on their own constructor having run, or the
    // wrong event would be subscribed.
    switch (MeasurementBaseType)
    {
      case MeasurementBaseType.Measurement:
        TableItemMeasurementViewModel.ItemChanged += OnMeasurementItemChanged;
        break;

      case MeasurementBaseType.Formula:
        TableItemFormulaViewModel.ItemChanged += OnFormulaItemChanged;
        break;

      case MeasurementBaseType.Dimensioning:
        TableItemDimensioningViewModel.ItemChanged += OnDimensioningItemChanged;
        // The fabric piece is subscribed only if present at construction time. Cleanup checks it
        // again, so a fabric piece assigned later is neither subscribed nor unsubscribed.
        if (TableItemDimensioningViewModel.FabricPieceViewModel is not null)
        {
          TableItemDimensioningViewModel.FabricPieceViewModel.ItemChanged += OnDimensioningFabricPieceChanged;
        }

        break;
    }

    ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
  }

  /// <summary>
  /// Returns a command to binding to user interfaces.
  /// </summary>
  public ActionCommand<IChangeableColor> ChangeColorCommand
  {
    get;
  }

  /// <summary>
  /// Called to execute the change color command
  /// </summary>
  /// <param name="changeableColor">An instance of element that implements <see cref="IChangeableColor"/>.</param>
  private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
  {
    IColorSelectionDialog dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
    // The dialog starts from the target's current colour. The new colour is applied only when the
    // dialog exits with OK, so cancelling leaves the target unchanged.
    dialog.SelectedColor = changeableColor.Color;

    ((IDialogBase)dialog)
      .DoModal(Application.Current.MainWindow, true);
    if (((IDialogBase)dialog).ExitState == BasicControls.Enums.DialogExitState.OK)
    {
      // The command may recolour any IChangeableColor passed as its parameter, not only this row.
      changeableColor.Color = dialog.SelectedColor;
    }
  }

  /// <summary>
  /// Returns a boolean value indicating whether the entry can be dragged or not.
  /// </summary>
  public bool CanDrag => MeasurementBaseType != MeasurementBaseType.Dimensioning; // Drag at dimensioning is not allowed

  /// <summary>
  /// Returns a boolean value indicating whether a drop is allowed or not.
  /// </summary>
  public bool CanDrop => MeasurementBaseType != MeasurementBaseType.Dimensioning; // Drop at dimensioning is not allowed

  /// <summary>
  /// Returns a boolean value indicating whether the differece to next size can be changed or not.
  /// </summary>
  public bool CanEditDifference => MeasurementBaseType == MeasurementBaseType.Measurement;

  /// <summary>
  /// Gets or sets the item color.
  /// </summary>
  public System.Windows.Media.Color Color
  {
    // Dimensioning rows have no colour of their own. They read as transparent and ignore writes.
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.ItemColor.Color,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.ItemColor.Color,
        _ => System.Windows.Media.Colors.Transparent,
      };
    }
    set
    {
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          TableItemMeasurementViewModel.ItemColor = new DataColor(value);
          break;

        case MeasurementBaseType.Formula:
          TableItemFormulaViewModel.ItemColor = new DataColor(value);
          break;
      }
    }
  }

  /// <summary>
  /// Gets the correction in cm validation.
  /// </summary>
  public BasicControls.Validation.Validator CorrectionInCmValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.CorrectionInCmValidation;

  /// <summary>
  /// Gets the correction in inch validation.
  /// </summary>
  public BasicControls.Validation.Validator CorrectionInInchValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.CorrectionInInchValidation;

  /// <summary>
  /// Gets the correction in stitches validation.
  /// </summary>
  public BasicControls.Validation.Validator CorrectionInStitchesValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.CorrectionInStitchesValidation;

  /// <summary>
  /// Gets the description.
  /// </summary>
  public string Description
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.Description,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.Description,
        MeasurementBaseType.Dimensioning => TableItemDimensioningViewModel.Description,
        _ => string.Empty,
      };
    }

    set
    {
      // The shape can be null. In that case the description is set on the item but not propagated
      // to the measurement business layer.
      IShapingGrading? shape = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;

      using TransactionUnit unit = new(TransactionId.Table_Measurement_ItemChanged, true);
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          TableItemMeasurementViewModel.Description = value;

          if (shape is null)
          {
            break;
          }

          shape.MeasurementBusiness.UpdateDescription(TableItemMeasurementViewModel);
          break;

        case MeasurementBaseType.Formula:
          TableItemFormulaViewModel.Description = value;

          if (shape is null)
          {
            break;
          }

          shape.MeasurementBusiness.UpdateDescription(TableItemFormulaViewModel);

          break;
      }
    }
  }

  /// <summary>
  /// Gets the description validation.
  /// </summary>
  public BasicControls.Validation.Validator? DescriptionValidation
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.MeasurementOrFormulaDescriptionValidation,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.MeasurementOrFormulaDescriptionValidation,
        _ => null,
      };
    }
  }

  /// <summary>
  /// Gets the description validation error text.
  /// </summary>
  public string DescriptionValidationErrorText => Translation["Table_ShapeMeasurement_ColumnDescription_ErrorText"].ToString()!;

  /// <summary>
  /// Gets or sets the difference to next size in cm.
  /// </summary>
  public double DifferenceToNextSizeInCm
  {
    get
    {
      if (MeasurementBaseType == MeasurementBaseType.Measurement)
      {
        return TableItemMeasurementViewModel.DifferenceToNextSizeInCm;
      }

      // -1 marks rows that have no grading difference. The setter ignores writes for them,
      // matching CanEditDifference.
      return -1;
    }

    set
    {
      if (MeasurementBaseType == MeasurementBaseType.Measurement)
      {
        TableItemMeasurementViewModel.DifferenceToNextSizeInCm = value;
      }
    }
  }

  /// <summary>
  /// Gets the difference to next size in cm validation.
  /// </summary>
  public BasicControls.Validation.Validator DifferenceToNextSizeInCmValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.DifferenceToNextSizeInCmValidation;

  /// <summary>
  /// Gets or sets the difference to next size in inch.
  /// </summary>
  public double DifferenceToNextSizeInInch
  {
    // Converts the stored cm value and rounds it to two places, midpoint away from zero. For
    // example, 5 cm becomes 1.9685 inch and displays as 1.97. Non-measurement rows report -1 cm,
    // which shows as -0.39 inch.
    get => Math.Round(DifferenceToNextSizeInCm / InchToCmFactor, DecimalPlacesForInch, MidpointRounding.AwayFromZero);
    set
    {
      // A round problem exists if the calculated difference between the old and new value of the inch difference is calculated as zero (but not mathematically)
      if (DifferenceToNextSizeInInch.Equals(value) == false)
      {
        // Writes back only when the rounded inch value differs from the input. Re-entering the
        // displayed 1.97 therefore keeps the exact 5 cm instead of overwriting it with 5.0038 cm.
        DifferenceToNextSizeInCm = value * InchToCmFactor;
      }
    }
  }

  /// <summary>
  /// Gets the difference to next size in inch validation.
  /// </summary>
  public BasicControls.Validation.Validator DifferenceToNextSizeInInchValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.DifferenceToNextSizeInInchValidation;

  /// <summary>
  /// Gets or sets the display index.
  /// </summary>
  public ushort DisplayIndex
  {
    get
    {
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          // Index is narrowed to ushort. Values outside 0..65535 wrap.
          return (ushort)TableItemMeasurementViewModel.Index;

        case MeasurementBaseType.Formula:
          return (ushort)TableItemFormulaViewModel.Index;

        case MeasurementBaseType.Dimensioning:
          // A dimensioning row takes the index of the measurement or formula it depends on. This
          // keeps it sorted with its parent. It falls back to the formula, and returns 0 when
          // neither is set.
          if (TableItemDimensioningViewModel.IsDependentOnMeasurement)
          {
            ITableItemMeasurementViewModel? mView = TableItemDimensioningViewModel.MeasurementViewModel;
            if (mView is not null)
            {
              return (ushort)mView.Index;
            }
          }
          ITableItemFormulaViewModel? fView = TableItemDimensioningViewModel.FormulaViewModel;
          if (fView is not null)
          {
            return (ushort)fView.Index;
          }

          break;
      }

      return 0;
    }

    set
    {
      // Comparing with the current value avoids a redundant write. Dimensioning rows have no index
      // of their own, so writes to them are ignored.
      if (DisplayIndex == value)
      {
        return;
      }

      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          TableItemMeasurementViewModel.Index = value;
          break;

        case MeasurementBaseType.Formula:
          TableItemFormulaViewModel.Index = value;
          break;
      }
    }
  }

  /// <summary>
  /// Gets or sets the formula expression.
  /// </summary>
  public string FormulaExpression
  {
    get
    {
      if (MeasurementBaseType == MeasurementBaseType.Formula)
      {
        return TableItemFormulaViewModel.UserFormatFormulaExpression;
      }

      return string.Empty;
    }

    set
    {
      if (MeasurementBaseType == MeasurementBaseType.Formula)
      {
        // Unlike the Description setter, a missing grading shape here throws instead of being
        // skipped.
        if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is not IShapingGrading shape)
        {
          throw new ArgumentException("ShapingBase is not ShapingGrading");
        }

        shape.MeasurementBusiness.SetFormulaExpression(TableItemFormulaViewModel, value);
      }
    }
  }

  /// <summary>
  /// Gets a boolean value indicating whether this entry has shown sub items or not.
  /// </summary>
  public bool HasShowAbleSubItems
  {
    get
    {
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          // A row has showable sub items when some dimensioning row refers to it. The cast is safe
          // only because IsDimensioning is checked first in the same condition.
          return ParentViewModel.MeasurementItems.Any(itm => itm.IsDimensioning && ((ITableItemDimensioningViewModel)itm.ItemViewModel).MeasurementViewModel == TableItemMeasurementViewModel);

        case MeasurementBaseType.Formula:
          return ParentViewModel.FormulaItems.Any(itm => itm.IsDimensioning && ((ITableItemDimensioningViewModel)itm.ItemViewModel).FormulaViewModel == TableItemFormulaViewModel);
      }

      return false;
    }
  }

  /// <summary>
  /// Gets a boolean value indicating whether the item is a item of dimensioning.
  /// </summary>
  public bool IsDimensioning => MeasurementBaseType == MeasurementBaseType.Dimensioning;

  /// <summary>
  /// Gets or sets a boolean value indicating whether the formula editor is open or not.
  /// </summary>
  public bool IsFormulaEditorOpen
  {
    get
    {
      return MeasurementBaseType == MeasurementBaseType.Formula && TableItemFormulaViewModel.IsFormulaEditorOpen;
    }

    set
    {
      if (MeasurementBaseType == MeasurementBaseType.Formula)
      {
        TableItemFormulaViewModel.IsFormulaEditorOpen = value;
      }
    }
  }

  /// <summary>
  /// Gets a boolean value indicating whether the item is not a item of dimensioning
  /// </summary>
  public bool IsNotDimensioning => MeasurementBaseType != MeasurementBaseType.Dimensioning;

  /// <summary>
  /// Gets a boolean value indicating whether the item is not a item of formula
  /// </summary>
  public bool IsNotFormula => MeasurementBaseType != MeasurementBaseType.Formula;

  /// <summary>
  /// Gets or sets a boolean value indicating whether the item is printed in document or not.
  /// </summary>
  public bool IsPrintOut
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.IsPrintOut,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.IsPrintOut,
        _ => false,
      };
    }
    set
    {
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          TableItemMeasurementViewModel.IsPrintOut = value;
          break;

        case MeasurementBaseType.Formula:
          TableItemFormulaViewModel.IsPrintOut = value;
          break;
      }
    }
  }

  /// <summary>
  /// Gets a boolean value indicating whether the item is selected or not.
  /// </summary>
  public bool IsSelected => isSelected;

  /// <summary>
  /// Gets or sets a boolean value indicating whether the item is selected or not.
  /// </summary>
  public bool IsSelectedInternal
  {
    get => isSelectedInternal;
    set
    {
      isSelectedInternal = value;
      OnAutoPropertyChanged();
    }
  }

  /// <summary>
  /// Gets or sets a boolean value indicating whether the subitems is visible or not.
  /// </summary>
  public bool IsShownSubItems
  {
    get => isShownSubItems;
    set
    {
      // Only a real change propagates. The flag is stored even for dimensioning rows, but they
      // return early without raising a change notification.
      if (isShownSubItems != value)
      {
        isShownSubItems = value;

        // This query is deferred, so it is evaluated against AllItems in the foreach below, after
        // the type-specific filter is added.
        IEnumerable<MeasurementBaseWrapperViewModel> items = ParentViewModel.AllItems.Where(itm => itm.MeasurementBaseType == MeasurementBaseType.Dimensioning);

        switch (MeasurementBaseType)
        {
          case MeasurementBaseType.Measurement:
            items = items.Where(itm => itm.TableItemDimensioningViewModel.IsDependentOnMeasurement && itm.TableItemDimensioningViewModel.MeasurementViewModel == TableItemMeasurementViewModel);
            break;

          case MeasurementBaseType.Formula:
            items = items.Where(itm => itm.TableItemDimensioningViewModel.IsDependentOnFormula && itm.TableItemDimensioningViewModel.FormulaViewModel == TableItemFormulaViewModel);
            break;

          case MeasurementBaseType.Dimensioning:
            return;
        }

        foreach (MeasurementBaseWrapperViewModel itm in items)
        {
          // Hidden child rows are unselected first so no invisible row stays selected.
          itm.UnSelect();
          itm.IsVisible = IsShownSubItems;
        }

        OnAutoPropertyChanged(nameof(IsShownSubItems));
      }
    }
  }

  /// <summary>
  /// Gets or sets a boolean value indicating whether the item is visible or not.
  /// </summary>
  public bool IsVisible
  {
    get => isVisible;
    set
    {
      if (IsVisible != value)
      {
        isVisible = value;
        OnAutoPropertyChanged();
      }
    }
  }

  /// <summary>
  /// Gets the value specific to the item and size.
  /// </summary>
  public SizeSpecificValuesViewModel this[Guid size]
  {
    get
    {
      // It can happen that  /// <see cref="SizeSpecificValuesViewModel.ShapeSizeViewModel"/> is null after a size delete
      // Check is there is only one its null
      if (SizeSpecificValuesViewModelItems.Any(itm => itm.ShapeSizeDataViewModel is null))
      {
        // Remove of size removed
        CleanupSizeSpecificItems();
      }

      // The null-guard above makes the non-null assertion here hold, since rows whose size was
      // deleted have been removed first. A missing row is created lazily on first access for that
      // size.
      if (SizeSpecificValuesViewModelItems.All(itm => itm.ShapeSizeDataViewModel!.Id != size))
      {
        // FirstOrDefault can yield null when the id is not in the shape size collection. The new
        // row is then built without a size and is removed again on the next indexer access.
        SizeSpecificValuesViewModelItems.Add(new SizeSpecificValuesViewModel(this, ParentViewModel.ShapeCollectionViewModel.ShapeSizeCollection.FirstOrDefault(itm => itm.Id == size)));
      }

      // This can return null despite the assertion when the row just added has no size. Callers
      // must tolerate that case.
      return SizeSpecificValuesViewModelItems.FirstOrDefault(itm => itm.ShapeSizeDataViewModel is not null && itm.ShapeSizeDataViewModel.Id == size)!;
    }
  }

  /// <summary>
  /// Gets or sets the item color.
  /// </summary>
  public DataColor ItemColor
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.ItemColor,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.ItemColor,
        _ => DataColor.Empty,
      };
    }
    set
    {
      switch (MeasurementBaseType)
      {
        case MeasurementBaseType.Measurement:
          TableItemMeasurementViewModel.ItemColor = value;
          break;

        case MeasurementBaseType.Formula:
          TableItemFormulaViewModel.ItemColor = value;
          break;
      }
    }
  }

  /// <summary>
  /// Gets or sets the item color as hex string
  /// </summary>
  public string ColorInHex
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.ItemColor.ToHex(),
        MeasurementBaseType.Formula => TableItemFormulaViewModel.ItemColor.ToHex(),
        _ => DataColor.Empty.ToHex(),
      };
    }
    set
    {
      // The hex setter writes only when the text differs from the current hex, avoiding a new
      // DataColor and a change event for equal values. Dimensioning rows ignore the value.
      if (ColorInHex != value!)
      {
        DataColor newValue = new(value);
        switch (MeasurementBaseType)
        {
          case MeasurementBaseType.Measurement:
            TableItemMeasurementViewModel.ItemColor = newValue;
            break;

          case MeasurementBaseType.Formula:
            TableItemFormulaViewModel.ItemColor = newValue;
            break;
        }
      }
    }
  }

  /// <summary>
  /// Gets the item view model.
  /// </summary>
  public ITableItemRefBaseViewModel ItemViewModel { get; }

  /// <summary>
  /// Gets the length cm validation.
  /// </summary>
  public BasicControls.Validation.Validator LengthInCmValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.LengthInCmValidation;

  /// <summary>
  /// Gets the length inch validation.
  /// </summary>
  public BasicControls.Validation.Validator LengthInInchValidation
    => ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.LengthInInchValidation;

  /// <summary>
  /// Gets the number.
  /// </summary>
  public string Number
  {
    get
    {
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Measurement => TableItemMeasurementViewModel.DisplayIndex,
        MeasurementBaseType.Formula => TableItemFormulaViewModel.DisplayIndex,
        _ => string.Empty,
      };
    }
  }

  /// <summary>
  /// Gets the table measurement view model.
  /// </summary>
  public TableMeasurementControlViewModel ParentViewModel { get; }

  /// <summary>
  /// Gets the sub display index.
  /// </summary>
  public ushort SubDisplayIndex
  {
    get
    {
      // Dimensioning rows get sub index 1 so they sort after their parent row (0) at the same
      // display index. Any other type gets 99.
      return MeasurementBaseType switch
      {
        MeasurementBaseType.Dimensioning => (ushort)1,
        MeasurementBaseType.Measurement => (ushort)0,
        MeasurementBaseType.Formula => (ushort)0,
        _ => (ushort)99,
      };
    }
  }

  /// <summary>
  /// Gets the item view model as <see cref="ITableItemDimensioningViewModel"/>.
  /// </summary>
  public ITableItemDimensioningViewModel TableItemDimensioningViewModel => (ITableItemDimensioningViewModel)ItemViewModel;

  /// <summary>
  /// Gets the item view model as <see cref="ITableItemFormulaViewModel"/>.
  /// </summary>
  public ITableItemFormulaViewModel TableItemFormulaViewModel => (ITableItemFormulaViewModel)ItemViewModel;

  /// <summary>
  /// Gets the item view model as <see cref="ITableItemMeasurementViewModel"/>.
  /// </summary>
  public ITableItemMeasurementViewModel TableItemMeasurementViewModel => (ITableItemMeasurementViewModel)ItemViewModel;

  /// <summary>
  /// Does cleanup the view model.
  /// </summary>
  public void Cleanup()
  {
    // This must mirror the subscriptions made in the constructor. A missing unsubscription keeps
    // this wrapper alive through the item's ItemChanged event.
    switch (MeasurementBaseType)
    {
      case MeasurementBaseType.Measurement:
        if (TableItemMeasurementViewModel is not null)
        {
          TableItemMeasurementViewModel.ItemChanged -= OnMeasurementItemChanged;
        }

        break;

      case MeasurementBaseType.Formula:
        if (TableItemFormulaViewModel is not null)
        {
          TableItemFormulaViewModel.ItemChanged -= OnFormulaItemChanged;
        }

        break;

      case MeasurementBaseType.Dimensioning:
        if (TableItemDimensioningViewModel is not null)
        {
          TableItemDimensioningViewModel.ItemChanged -= OnDimensioningItemChanged;
          if (TableItemDimensioningViewModel.FabricPieceViewModel is not null)
          {
            TableItemDimensioningViewModel.FabricPieceViewModel.ItemChanged -= OnDimensioningFabricPieceChanged;
          }
        }

        break;
    }
  }

  /// <summary>
  /// Returns a boolean value indicating whether the <paramref name="dataGridDragDropItem"/> can be dropped on the item or not.
  /// </summary>
  /// <param name="dataGridDragDropItem">An instance of an entry with is implements the <see cref="IDataGridDragDropItem"/>.</param>
  /// <returns>A boolean value indicating whether the <paramref name="dataGridDragDropItem"/> can be dropped on the item or not.</returns>
  public bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
  {
    // Always return true, cause currently no limitation on dropping exists.
    // The real limitation on check dropping are check on <see cref="TableMeasurementControlViewModel.CanExecuteMoveSelectedMeasurementRow"/>
    return true;
  }

  /// <summary>
  /// Called to change the language of the displayed texts.
  /// </summary>
  public void ChangeLanguage()
  {
    // The localized texts will be changed by resource so call ony updatable texts
    OnPropertyChanged(() => Description);
  }

  /// <summary>
  /// Sets the <see cref="IsSelected"/> and <see cref="IsSelectedInternal"/>.
  /// </summary>
  internal void SetIsSelected()
  {
    if (isSelected == false)
    {
      isSelected = true;
      // The backing fields are set directly and then both notifications are raised. This avoids
      // IsSelectedInternal's setter notifying before IsSelected is updated.
      isSelectedInternal = true;
      OnPropertyChanged(() => IsSelected);
      OnPropertyChanged(() => IsSelectedInternal);
    }

    // The scroll request is raised even when the row was already selected, so reselecting brings
    // it back into view.
    ParentViewModel.OnRequestScrollToItem(this, EventArgs.Empty);
  }

  /// <summary>
  /// Sets the <see cref="IsSelected "/>.
  /// </summary>
  internal void SetIsSelectedSubLine()
  {
    // A sub line sets only IsSelected and leaves IsSelectedInternal untouched. This distinguishes
    // rows selected through their parent from rows selected directly.
    if (isSelected == false)
    {
      isSelected = true;
      OnPropertyChanged(() => IsSelected);
    }
  }

  /// <summary>
  /// Resets the <see cref="IsSelected"/> and <see cref="IsSelectedInternal"/>.
  /// </summary>
  internal void UnSelect()
  {
    if (isSelected)
    {
      isSelected = false;
      OnPropertyChanged(() => IsSelected);
    }

    if (isSelectedInternal)
    {
      isSelectedInternal = false;
      OnPropertyChanged(() => IsSelectedInternal);
    }
  }

  /// <summary>
  /// Invalidates the has show able sub items.
  /// </summary>
  internal void UpdateHasShowAbleSubItems()
  {
    OnPropertyChanged(() => HasShowAbleSubItems);
  }

  /// <summary>
  /// Cleanup the already removed size specific items.
  /// </summary>
  private void CleanupSizeSpecificItems()
  {
    // ToList takes a snapshot so the collection can be modified while iterating.
    foreach (SizeSpecificValuesViewModel item in SizeSpecificValuesViewModelItems.Where(itm => itm.ShapeSizeDataViewModel is null).ToList())
    {
      _ = SizeSpecificValuesViewModelItems.Remove(item);
    }
  }

  /// <summary>
  /// Called when the item is changed.
  /// </summary>
  private void OnDimensioningItemChanged(object? sender, EventArgs<TableItemRefDimensioningProperties> e)
  {
    // Dimensioning rows mirror only the description, which no item change names here (the
    // fabric piece's description change below refreshes it).
    if (false /* e.Argument == TableItemRefDimensioningProperties.Description - other version: a dimensioning's description is no property of its own here */)
    {
      OnPropertyChanged(() => Description);
    }
  }

  /// <summary>
  /// Called when the fabric piece item is changed.
  /// </summary>
  private void OnDimensioningFabricPieceChanged(object? sender, EventArgs<TableItemRefFabricPieceProperties> e)
  {
    if (e.Argument == TableItemRefFabricPieceProperties.Description)
    {
      OnPropertyChanged(() => Description);
    }
  }

  /// <summary>
  /// Called when the item is changed.
  /// </summary>
  private void OnFormulaItemChanged(object? sender, EventArgs<TableItemRefFormulaProperties> e)
  {
    switch (e.Argument)
    {
      case TableItemRefFormulaProperties.Description:
        OnPropertyChanged(() => Description);
        break;

      case TableItemRefFormulaProperties.ItemColor:
        OnPropertyChanged(() => ItemColor);
        OnPropertyChanged(() => Color);
        break;

      // An index change must also be pushed to dependent dimensioning rows, because their
      // DisplayIndex is read from this row.
      case TableItemRefFormulaProperties.Index:
        OnPropertyChanged(() => DisplayIndex);
        OnPropertyChanged(() => Number);
        UpdateDimensioningIndex();
        break;

      case TableItemRefFormulaProperties.FormulaExpression:
        OnPropertyChanged(() => FormulaExpression);
        break;

      case TableItemRefFormulaProperties.UserFormatFormulaExpression:
        OnPropertyChanged(() => FormulaExpression);
        break;
    }
  }

  /// <summary>
  /// Called when the item is changed.
  /// </summary>
  private void OnMeasurementItemChanged(object? sender, EventArgs<TableItemRefMeasurementProperties> e)
  {
    switch (e.Argument)
    {
      case TableItemRefMeasurementProperties.Description:
        OnPropertyChanged(() => Description);
        break;

      case TableItemRefMeasurementProperties.ItemColor:
        OnPropertyChanged(() => ItemColor);
        OnPropertyChanged(() => Color);
        break;

      // An index change must also be pushed to dependent dimensioning rows, because their
      // DisplayIndex is read from this row.
      case TableItemRefMeasurementProperties.Index:
        OnPropertyChanged(() => DisplayIndex);
        OnPropertyChanged(() => Number);
        UpdateDimensioningIndex();
        break;

      // Both units are notified, because the inch value is derived from the cm value.
      case TableItemRefMeasurementProperties.DifferenceToNextSizeInCm:
        OnPropertyChanged(() => DifferenceToNextSizeInCm);
        OnPropertyChanged(() => DifferenceToNextSizeInInch);
        break;

      case TableItemRefMeasurementProperties.IsPrintOut:
        OnPropertyChanged(() => IsPrintOut);
        break;
    }
  }

  /// <summary>
  /// Updates the dependend dimensioning index.
  /// </summary>
  private void UpdateDimensioningIndex()
  {
    // The list stays empty for dimensioning rows, so they update nothing.
    IList<MeasurementBaseWrapperViewModel> dimensioningItems = new List<MeasurementBaseWrapperViewModel>();

    switch (MeasurementBaseType)
    {
      case MeasurementBaseType.Measurement:
        dimensioningItems = ParentViewModel.AllItems.Where(itm => itm.IsDimensioning && itm.TableItemDimensioningViewModel.MeasurementViewModel == TableItemMeasurementViewModel).ToList();
        break;

      case MeasurementBaseType.Formula:
        dimensioningItems = ParentViewModel.AllItems.Where(itm => itm.IsDimensioning && itm.TableItemDimensioningViewModel.FormulaViewModel == TableItemFormulaViewModel).ToList();
        break;
    }

    foreach (MeasurementBaseWrapperViewModel item in dimensioningItems)
    {
      item.UpdateDisplayIndex();
    }
  }

  /// <summary>
  /// Changes the displyed index.
  /// </summary>
  private void UpdateDisplayIndex()
  {
    OnPropertyChanged(() => DisplayIndex);
  }
}
