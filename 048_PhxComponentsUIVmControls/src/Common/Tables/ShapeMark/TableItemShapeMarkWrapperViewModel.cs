/*
 * Wraps one shape-mark table row for binding. It exposes the row item's placement and content
 * values as properties whose setters write the item inside a shape-restriction transaction, ask
 * the parent table view model to recalculate, and publish a shape-editor change message. Changes
 * raised by the item come back through its ItemChanged event and become property-change
 * notifications or a new selection in the knitting-action selector. That selector's own selection
 * writes back into the item as either a knitting element or a pattern element. Ribbon commands
 * import an image as a pattern element, paste one from the clipboard, or clear it.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.PatternElement.ImageToPatternElement;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Translation;
#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeMark {
  public class TableItemShapeMarkWrapperViewModel : BindingBase, ICleanup
  {
    #region fields

    /// <summary>
    /// Backing field for IsKnittingActionComboBoxOpen; OnKnittingElementComboBoxChanged resets it
    /// to false after every selection.
    /// </summary>
    private bool isKnittingActionComboBoxOpen;

    #endregion

    #region ctors

    public TableItemShapeMarkWrapperViewModel(TableShapeMarkControlViewModel parentViewModel , ITableItemShapeMarkViewModel tableItemShapeMarkViewModel) {
      ParentViewModel = parentViewModel;
      ItemViewModel = tableItemShapeMarkViewModel;

      // ParentViewModel and ItemViewModel must be assigned before InitKnittingElementHelper runs,
      // because it reads the item's elements and the parent's project data; Cleanup removes this
      // handler again.
      ItemViewModel.ItemChanged += ItemOnItemChanged;
      InitKnittingElementHelper();

      InsertPictureCommand = new ActionRibbonCommand(OnInsertPictureCommandExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_ImageImport",
        ImageSourceSmallKey = "ImageImport16"
      };
      RemovePictureCommand = new ActionRibbonCommand(OnRemovePictureCommandExecute , OnRemovePictureCommandCanExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_RemoveImport",
        ImageSourceSmallKey = "DeleteAttribute16"
      };
      PastePatternElementCommand = new ActionRibbonCommand(OnPastePatternElementCommandExecute , OnPastePatternElementCommandCanExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_PasteImport",
        ImageSourceSmallKey = "Paste16"
      };
    }

    /// <summary>
    /// Leaves ParentViewModel, ItemViewModel and KnittingActionHelperViewModel null until
    /// SetNewItem is called; only the offset and position getters handle a null item, the other
    /// members need an attached item.
    /// </summary>
    public TableItemShapeMarkWrapperViewModel() {
      InsertPictureCommand = new ActionRibbonCommand(OnInsertPictureCommandExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_ImageImport",
        ImageSourceSmallKey = "ImageImport16"
      };
      RemovePictureCommand = new ActionRibbonCommand(OnRemovePictureCommandExecute , OnRemovePictureCommandCanExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_RemoveImport",
        ImageSourceSmallKey = "DeleteAttribute16"
      };
      PastePatternElementCommand = new ActionRibbonCommand(OnPastePatternElementCommandExecute , OnPastePatternElementCommandCanExecute) {
        LabelTranslationKey = "ShapeMarkPointProperties_PasteImport",
        ImageSourceSmallKey = "Paste16"
      };
    }

    #endregion

    #region props

    public ActionRibbonCommand InsertPictureCommand { get; }

    public bool IsInputTypeLines => false /* ParentViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Lines (other version) */;

    public ITableItemShapeMarkViewModel ItemViewModel { get; private set; }

    public KnittingActionSelectorHelper KnittingActionHelperViewModel { get; private set; }

    /// <summary>
    /// The getter reports the item's knitting element with flag false, or, when that key is empty,
    /// the pattern element converted to the same union key type with flag true. The setter routes
    /// by the flag: (text, true) goes to the pattern element change helper, (text, false) to the
    /// knitting element change helper, both with the parent's IsGks.
    /// </summary>
    public Tuple<string, bool> FillingElement {
      get {
        var fillingElement = ItemViewModel.KnittingElement;
        var isPatternElement = false;
        if(fillingElement.IsEmpty) {
          fillingElement = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.PatternElement);
          isPatternElement = true;
        }
        return new Tuple<string, bool>(fillingElement.ToString(), isPatternElement);
      }
      set {
        // The text is always parsed as a knitting element key first; only the pattern element
        // branch converts it back to a pattern element key.
        var keKeyOrId = UnionKeKeyOrId.Parse(value.Item1);
        if(value.Item2) {
          var patternElementKeyOrid = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keKeyOrId);
          ShapeKnittingElementChangeHelper.HandleShapeMarkPatternElementChange(ItemViewModel , patternElementKeyOrid , ParentViewModel.IsGks);
        } else {
          ShapeKnittingElementChangeHelper.HandleShapeMarkKnittingElementChange(ItemViewModel , keKeyOrId , ParentViewModel.IsGks);
        }
      }
    }

    public bool IsKnittingActionComboBoxOpen {
      get => isKnittingActionComboBoxOpen;
      set {
        // Notifies only on a real change, so re-setting the same value raises no PropertyChanged.
        if(IsKnittingActionComboBoxOpen != value) {
          isKnittingActionComboBoxOpen = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public MarkContentKind MarkContentKind {
      get => ItemViewModel.MarkContentKind;
      set {
        // Same pattern as the other editable setters: compare with the current value, then set the
        // item and start the parent's recalculation inside one ShapeRestriction transaction, and
        // only after that publish the change message tagged with the property name.
        if(MarkContentKind != value) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.MarkContentKind = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "MarkContentKind");
        }
      }
    }

    public Int32 OffsetXInStitchesAtShapeLine {
      // Reads as 0 while no item is attached, so bindings can evaluate before SetNewItem.
      get => ItemViewModel?.OffsetXInStitchesAtShapeLine ?? 0;
      set {
        if(OffsetXInStitchesAtShapeLine != value) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.OffsetXInStitchesAtShapeLine = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "OffsetXInStitchesAtShapeLine");
        }
      }
    }

    public Double OffsetXInUnitAtShapeLine {
      get => ItemViewModel?.OffsetXInUnitAtShapeLine ?? 0.0;
      set {
        // Equals on double is exact, so 1.0 versus 1.0000001 counts as a change and opens a
        // transaction; NaN.Equals(NaN) is true, so setting NaN again does nothing.
        if(!OffsetXInUnitAtShapeLine.Equals(value)) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.OffsetXInUnitAtShapeLine = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "OffsetXInUnitAtShapeLine");
        }
      }
    }

    public Int32 OffsetYInStitchesAtShapeLine {
      get => ItemViewModel?.OffsetYInStitchesAtShapeLine ?? 0;
      set {
        if(OffsetYInStitchesAtShapeLine != value) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.OffsetYInStitchesAtShapeLine = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "OffsetYInStitchesAtShapeLine");
        }
      }
    }

    public Double OffsetYInUnitAtShapeLine {
      get => ItemViewModel?.OffsetYInUnitAtShapeLine ?? 0.0;
      set {
        if(!OffsetYInUnitAtShapeLine.Equals(value)) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.OffsetYInUnitAtShapeLine = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "OffsetYInUnitAtShapeLine");
        }
      }
    }

    public TableShapeMarkControlViewModel ParentViewModel { get; private set; }

    public ActionRibbonCommand PastePatternElementCommand { get; }

    public ShapeSideAnchor Alignment {
      get => ItemViewModel.Alignment;
      set {
        if(Alignment != value) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.Alignment = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // info message...
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "Alignment");
        }
      }
    }

    public ShapeMarkLinePos PositionAtShapeLine {
      // The default position is reported while no item is attached.
      get => ItemViewModel?.PositionAtShapeLine ?? default /* ShapeMarkLinePos.Left (other version) */;
      set {
        if(PositionAtShapeLine != value) {
          TransactionManagerHelper.UseTransaction((TransactionId)TransactionId.ShapeRestriction , ()
            => {
            ItemViewModel.PositionAtShapeLine = value;
            ParentViewModel.StartBusinessCalculation(ItemViewModel);
          });
          // Published outside the transaction, after the item value and recalculation have been
          // applied.
          EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape) , false , "PositionAtShapeLine");
        }
      }
    }

    public ActionRibbonCommand RemovePictureCommand { get; }

    #endregion

    #region methods public

    /// <summary>
    /// Detaching the handler stops the item's event from keeping this wrapper reachable and from
    /// calling it after the row is discarded.
    /// </summary>
    public void Cleanup() {
      ItemViewModel.ItemChanged -= ItemOnItemChanged;
    }

    /// <summary>
    /// Acts only while no item is attached; a later call with another item or parent is silently
    /// ignored, so a wrapper cannot be moved to a different row.
    /// </summary>
    public void SetNewItem(TableShapeMarkControlViewModel parentViewModel , ITableItemShapeMarkViewModel item) {
      if(ItemViewModel == null) {
        ParentViewModel = parentViewModel;

        ItemViewModel = item;
        ItemViewModel.ItemChanged += ItemOnItemChanged;
        InitKnittingElementHelper();
      }
    }

    #endregion

    #region methods internal

    /// <summary>
    /// Raises a change for IsInputTypeLines so bindings re-read it.
    /// </summary>
    internal void UpdateInputType() {
      OnPropertyChanged(() => IsInputTypeLines);
    }

    #endregion

    #region methods private

    /// <summary>
    /// Derives the initial selection the same way as the FillingElement getter, builds the selector
    /// from the parent's project data, picks its folder, and then sets the selection. The change
    /// handler is attached only after SetKeyOrId, so setting the initial selection is never written
    /// back into the item through OnKnittingElementComboBoxChanged.
    /// </summary>
    private void InitKnittingElementHelper() {
      var fillingElement = ItemViewModel.KnittingElement;
      var isPatternElement = false;
      if(fillingElement.IsEmpty) {
        fillingElement = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.PatternElement);
        isPatternElement = true;
      }

      KnittingActionHelperViewModel = new KnittingActionSelectorHelper(ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel) {
        ShowPatternElements = true ,
        ShowEmptyEntry = true ,
        AllowedKnittingElementTypes = new List<ModuleTypes> {
          // ModuleTypes.Kom , ModuleTypes.FtmTechT , ModuleTypes.U (other version)
        } ,
        ShowChangeDirectoryEntry = true
      };

      if(false /* ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.HmKw || ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.HandModelling (other version) */) {
        KnittingActionHelperViewModel.FolderId = ConstantId.ShapeMarkKwFolderId;
      } else {
        KnittingActionHelperViewModel.FolderId = ConstantId.ShapeMarkFolderId;
      }

      KnittingActionHelperViewModel.SetKeyOrId(fillingElement , isPatternElement);
      KnittingActionHelperViewModel.SelectedKnittingElementChanged += OnKnittingElementComboBoxChanged;


    }

    /// <summary>
    /// Maps each reported item property to what the view must refresh. Knitting and pattern element
    /// changes re-sync the selector instead of raising notifications; the offset cases notify both
    /// the X and Y properties because the item reports each offset pair as one change. Arguments
    /// not listed here cause no update.
    /// </summary>
    private void ItemOnItemChanged(object sender , EventArgs<TableItemRefShapeMarkProperties> e) {
      switch(e.Argument) {
        case TableItemRefShapeMarkProperties.KnittingElement:
        case TableItemRefShapeMarkProperties.PatternElement:
          var fillingElement = ItemViewModel.KnittingElement;
          var isPatternElement = false;
          if(ItemViewModel.KnittingElement.IsEmpty) {
            fillingElement = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.PatternElement);
            isPatternElement = true;
          }
          // Same fallback as the FillingElement getter: an empty knitting element means the
          // pattern element is shown, flagged as a pattern element.
          KnittingActionHelperViewModel.SetKeyOrId(fillingElement , isPatternElement);
          break;
        case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
          OnPropertyChanged(() => OffsetYInStitchesAtShapeLine);
          OnPropertyChanged(() => OffsetXInStitchesAtShapeLine);
          break;
        case TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine:
          OnPropertyChanged(() => OffsetYInUnitAtShapeLine);
          OnPropertyChanged(() => OffsetXInUnitAtShapeLine);
          break;
        case TableItemRefShapeMarkProperties.PositionAtShapeLine:
          OnPropertyChanged(() => PositionAtShapeLine);
          break;
        case TableItemRefShapeMarkProperties.MarkContentKind:
          OnPropertyChanged(() => MarkContentKind);
          break;
        case TableItemRefShapeMarkProperties.Alignment:
          OnPropertyChanged(() => Alignment);
          break;
        // Boarding area has no bound property in this row.
        // case TableItemRefShapeMarkProperties.BoardingArea: (other version)
        //   break;
      }
    }

    private void OnInsertPictureCommandExecute() {
      var openFileDialog = new CommonOpenFileDialog();
      // Offers only bmp, jpg, png and tif files, under a translated filter label.
      openFileDialog.Filters.Add(new CommonFileDialogFilter(Translation["Properties_Pictures"].ToString() , "*.bmp; *.jpg; *.png; *.tif"));

      if(openFileDialog.ShowDialog() == CommonFileDialogResult.Ok) {
        // image to pattern element dialog....
        var imgToPatElementDlg = DependencyInjectionFactory.GetInstance<IImageToPatternElementDialog>();
        // When Init returns false, no dialog is shown and the item stays unchanged; Cleanup is
        // called only on this successful path.
        if(imgToPatElementDlg.Init(new Uri(openFileDialog.FileName) , ParentViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)) {
          imgToPatElementDlg.DoModal(Application.Current.MainWindow);

          // The item is changed only when the dialog produced a key; otherwise the previous
          // pattern element is kept.
          if(imgToPatElementDlg.ImportedPatternElementKey != null) {
            ItemViewModel.PatternElement = imgToPatElementDlg.ImportedPatternElementKey.Value;
          }

          imgToPatElementDlg.Cleanup();
        }
      }
    }

    private void OnKnittingElementComboBoxChanged(object sender , EventArgs e) {
      // A null key leaves the item untouched, but the combo box is still closed below. A selection
      // of type PatternElement is converted to a pattern element key; every other type, including
      // a null selection, is applied as a knitting element.
      if(KnittingActionHelperViewModel.KeyOrId != null) {
        if(KnittingActionHelperViewModel.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement) {
          var patternElementKeyOrid = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(KnittingActionHelperViewModel.KeyOrId.Value);
          ShapeKnittingElementChangeHelper.HandleShapeMarkPatternElementChange(ItemViewModel , patternElementKeyOrid , ParentViewModel.IsGks);
        } else {
          ShapeKnittingElementChangeHelper.HandleShapeMarkKnittingElementChange(ItemViewModel , KnittingActionHelperViewModel.KeyOrId.Value , ParentViewModel.IsGks);
        }
      }

      IsKnittingActionComboBoxOpen = false;
    }

    private Boolean OnPastePatternElementCommandCanExecute(Object obj) {
      // Enables paste only while the clipboard holds data in the "PatternElement" format.
      return Clipboard.ContainsData("PatternElement");
    }

    private void OnPastePatternElementCommandExecute() {
      if(Clipboard.ContainsData("PatternElement")) {
        // Non-string clipboard data is ignored. The string is parsed with YElement.Parse and
        // loaded into a fresh pattern element obtained from the factory.
        if(Clipboard.GetData("PatternElement") is string clipboardPatternElementString) {
          var xmlElement = YElement.Parse(clipboardPatternElementString);

          var newPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();
          // Load 
          if(!newPatternElement.PatternProject.Load(xmlElement)) {
            // Should not happen??
            PhxMessageBox.Show(TranslationManager.Translation["ComponentControls_MsgBox_ErrorPastePatternElement"].ToString() , TranslationManager.Translation["Error"].ToString() , MessageBoxButton.OK , MessageBoxImage.Error);
            // A failed load shows an error box and returns before anything is added or assigned.
            return;
          }

          // Looks for an element with the same Id in the project; if one exists, its key is reused
          // instead of adding a duplicate.
          var addedPatternElement = ItemViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Id == newPatternElement.Id);

          if(addedPatternElement == null) {
            // perhaps only id isn't overriden use add for the key to add pattern element
            if(ItemViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.AddPatternElement(newPatternElement)) {
              ItemViewModel.PatternElement = newPatternElement.Key;
            }
          } else {
            // This means there exist already same pattern element, use it
            ItemViewModel.PatternElement = addedPatternElement.Key;
          }
        }
      }
    }

    private Boolean OnRemovePictureCommandCanExecute(Object obj) {
      // With no item, ?. yields null and null == false is false, so the command is disabled; with
      // an item, it is enabled unless the pattern element equals Key16.Empty.
      return ItemViewModel?.PatternElement.Equals(Key16.Empty) == false;
    }

    private void OnRemovePictureCommandExecute() {
      // Clearing sets Key16.Empty, which also disables this command through its CanExecute check.
      ItemViewModel.PatternElement = Key16.Empty;
    }

    #endregion
  }
}
