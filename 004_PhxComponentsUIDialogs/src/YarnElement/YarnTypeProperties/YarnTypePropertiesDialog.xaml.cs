/*
 * Edits the general properties of a yarn type. Init builds a view model around a yarn type view
 * model and an optional repository item, then binds it as the DataContext. The view model mirrors
 * the yarn type's plies into wrapper view models by listening to the ply collection. It maps
 * stitch geometry and rotation settings to list indexes and plying choices for the UI. Change
 * events from the yarn type, the stitch geometry and the color variants become notifications for
 * PreviewColor, SelectedYarnPlyingModel, SelectedStitchGeometryModel and Preview. Cleanup on the
 * dialog is forwarded to the view model, which removes those handlers, cleans up each ply wrapper
 * and closes the preview color editor.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties.DetailBitmap;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.PlieOrderModel;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnRotationModel;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using static Phx.Components.ViewModelFactory.ViewModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

/// <summary>
/// Interaction logic for YarnTypePropertiesDialog.xaml
/// </summary>
public partial class YarnTypePropertiesDialog : DialogBase, IYarnTypePropertiesDialog
{
    #region Private Fields

    private YarnTypePropertiesDialogViewModel viewModel;

    #endregion Private Fields

    #region Public Constructors

    public YarnTypePropertiesDialog()
    {
        InitializeComponent();
    }

    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// Creates the view model and sets it as the DataContext; InitViewModel runs only after that.
    /// </summary>
    public void Init(IYarnTypeViewModel yarnTypeViewModel, bool IsOkCancelPossible, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
    {
        viewModel = new YarnTypePropertiesDialogViewModel(yarnTypeViewModel, IsOkCancelPossible, isReadOnly, repositoryItemBase);
        this.DataContext = viewModel;

        InitViewModel();
    }

    #endregion Public Methods

    #region Protected Methodds

    public override void Cleanup()
    {
        // The null-conditional call lets Cleanup run even when Init was never called, and clearing
        // the field prevents a second cleanup of the same view model.
        viewModel?.Cleanup();
        viewModel = null;

        base.Cleanup();
    }

    #endregion Protected Methodds
}

#region View models

[HelpTopicAttribute(HelpTopicId.PopupWindows_Do_general_settings_for_Yarn)]
public class YarnTypePropertiesDialogViewModel : DialogViewModelBase
{
    #region Dependency injections

    public YarnTypePropertiesDialogViewModel(
        IYarnTypeViewModel yarnTypeViewModel, bool isOkCancelPossible, bool isReadOnly, IRepositoryItemBase repositoryItemBase)
    {
        IsOkCancelPossible = isOkCancelPossible;
        IsEditable = !isReadOnly;
        // If the selected color variant has no matching combination, the selection falls back to
        // -1, which the Preview getter treats as a request for the yarn's LargePreview.
        if (yarnTypeViewModel.YarnColorCollectionViewModel.GetCombinationByColorVariant(yarnTypeViewModel.YarnColorCollectionViewModel.SelectedColorVariant) is null)
        {
            yarnTypeViewModel.YarnColorCollectionViewModel.SelectedColorVariant = -1;
        }


        this.repositoryItemBase = repositoryItemBase;
        YarnTypeViewModel = yarnTypeViewModel;
        CloseBackgroundPopupCommand = new ActionCommand(OnCloseBackgroundPopupCommandExecute);
        YarnTextureCoordinator = DependencyInjectionFactory.GetInstance<IYarnTextureCoordinator>();

        // Starts with a single core-radius entry built with the fixed 256-unit CanvasSize.
        PlieStartPositionWrapperViewModels = new ObservableCollection<PositionWrapperViewModel>
        {
            new CoreRadiusPositionWrapperViewModel(yarnTypeViewModel, CanvasSize)
        };

        // These handlers are attached before the seeding call below, so plies added later get
        // wrappers too. Cleanup detaches each of these subscriptions.
        YarnTypeViewModel.Changed += OnYarnTypeViewModelChanged;
        YarnTypeViewModel.PlieCollection.AddCollectionChanged(OnPlieCollectionChanged);
        // Replays the existing plies as one Add notification whose NewItems is the whole
        // PlieCollection, so a wrapper is created for each ply already present.
        OnPlieCollectionChanged(null,
            new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                YarnTypeViewModel.PlieCollection));

        YarnTypeViewModel.StitchGeometryViewModel.Changed += OnStitchGeometryViewModelChanged;
        YarnPlyingModels=[YarnPlyingModel.S, YarnPlyingModel.Z];
        // The two entries match SelectedStitchGeometryModel indexes 0 and 1.
        StitchGeometryTypes =["Version 1","Version 2"];
        AddPlieCommand = new ActionCommand(OnAddPlieCommandExecute);
        // Removal is enabled only while more than one ply remains, so this command cannot leave
        // the yarn without plies.
        RemovePlieCommand = new ActionCommand<YarnPlieWrapperViewModel>(OnRemovePlieCommandExecute, OnRemovePlieCommandCanExecute);

        YarnColorCollectionControlViewModel = new YarnColorCollectionControlViewModel(YarnTypeViewModel.YarnColorCollectionViewModel);

        DetailBitmapYarnTextureUiHandlerViewModel = new DetailBitmapHandlerViewModel(YarnTypeViewModel, YarnThumbnailBitmapType.Preview, FunctionToGetTheBitmap);

        YarnTypeViewModel.YarnColorCollectionViewModel.PreviewColorVariantChanged += this.OnPreviewColorVariantChanged;

    }

    #endregion Dependency injections

    #region Properties

    public bool IsOkCancelPossible { get; }

    private BitmapSource FunctionToGetTheBitmap()
    {
        return null;
    }
   
    public bool IsReadOnly
    {
        get
        {
            // With no repository item the dialog reports not read-only and the setter does
            // nothing; otherwise the flag is read from and written to that item.
            return repositoryItemBase?.IsReadOnly ?? false;
        }
        set
        {
            if (IsReadOnly != value && repositoryItemBase != null)
            {
                repositoryItemBase.SetReadOnly(value);
                this.OnAutoPropertyChanged();
            }
        }
    }

    public bool IsReadOnlyVisible { get => repositoryItemBase != null; }

    public BitmapSource Preview
    {
        get
        {
            // -1 means no color variant is selected. A selected variant with no combination yields
            // null instead of a bitmap.
            if (YarnTypeViewModel.YarnColorCollectionViewModel.SelectedColorVariant == -1)
            {
                return YarnTypeViewModel.LargePreview;
            }
            
            return YarnTypeViewModel.YarnColorCollectionViewModel
                .GetCombinationByColorVariant(YarnTypeViewModel.YarnColorCollectionViewModel.SelectedColorVariant)?.Preview;

        }
    }
    
    private void OnPreviewColorVariantChanged(object sender, EventArgs e)
    {
        this.OnPropertyChanged(() => Preview);
    }

    public DetailBitmapHandlerViewModel DetailBitmapYarnTextureUiHandlerViewModel { get; }

    public ActionCommand<YarnPlieWrapperViewModel> RemovePlieCommand { get; }

    public ActionCommand AddPlieCommand { get; }

    public YarnColorCollectionControlViewModel YarnColorCollectionControlViewModel { get; }

    public IYarnRotationModelViewModel YarnRotationModelViewModel { get; } = Factory.GetYarnRotationModelViewModel();

    public IPlieOrderModelViewModel PlieOrderModelViewModel { get; } = Factory.GetPlieOrderModelViewModel();

    public List<YarnPlyingModel> YarnPlyingModels { get; }

    public List<string> StitchGeometryTypes { get; }

    public IYarnTextureCoordinator YarnTextureCoordinator { get; }

    public ObservableCollection<PositionWrapperViewModel> PlieStartPositionWrapperViewModels { get; }

    public YarnPlyingModel SelectedYarnPlyingModel
    {
        get
        {
            // The plying direction comes only from InvertRotationDirection: true maps to Z and
            // false to S.
            return YarnTypeViewModel.InvertRotationDirection switch
            {
                true => YarnPlyingModel.Z,
                _ => YarnPlyingModel.S
            };
        }
        set
        {
            // Assigning the current value returns early, so the yarn type is left untouched and no
            // notification is raised.
            if (SelectedYarnPlyingModel == value)
            {
                return;
            }

            switch (value)
            {
                case YarnPlyingModel.S:
                    YarnTypeViewModel.InvertRotationDirection = false;
                    break;
                case YarnPlyingModel.Z:
                    YarnTypeViewModel.InvertRotationDirection = true;
                    break;
            }


            OnAutoPropertyChanged();
        }
    }

    public ObservableCollection<YarnPlieWrapperViewModel> YarnPlieWrapperViewModels { get; } = [];

    /// <summary>
    /// Gets the preview color editor controller which is passed to the
    /// color editor in the right margin.
    /// </summary>
    public PreviewColorEditorController PreviewColorEditorController
    {
        get
        {
            // Created on first access and kept for the view model's lifetime. Its Closed event
            // resets IsPreviewColorEditorVisible to false.
            if (previewColorEditorController == null)
            {
                previewColorEditorController = new PreviewColorEditorController();
                previewColorEditorController.Closed += this.PreviewColorEditorControllerOnClosed;
            }

            return previewColorEditorController;
        }
    }

    /// <summary>
    /// Gets or sets if the preview background selection control is visible.
    /// </summary>
    public bool IsPreviewColorEditorVisible
    {
        get
        {
            return isPreviewColorEditorVisible;
        }
        set
        {
            if (IsPreviewColorEditorVisible != value)
            {
                // The field changes before Open or Close is called. If Close raises Closed and the
                // handler sets the property to false again, the equality check above stops the
                // recursion.
                isPreviewColorEditorVisible = value;
                if (IsPreviewColorEditorVisible)
                {
                    this.PreviewColorEditorController.Open(this);
                }
                else
                {
                    this.PreviewColorEditorController.Close();
                }

                this.OnAutoPropertyChanged();
            }
        }
    }

    public ActionCommand CloseBackgroundPopupCommand { get; }
    public IYarnQualityUnitViewModel YarnQualityUnitViewModel => Factory.GetYarnQualityUnitViewModel();
    public IYarnTypeViewModel YarnTypeViewModel { get; }
    public bool IsEditable { get; }

    public double CanvasSize => 256;

    public int SelectedStitchGeometryModel
    {
        // Maps Standard to 0 and M1Like to 1; any other model reads as -1, which matches neither
        // StitchGeometryTypes entry.
        get => YarnTypeViewModel.StitchGeometryViewModel.StitchGeometryModel switch
        {
            StitchGeometryType.Standard => 0,
            StitchGeometryType.M1Like => 1,
            _ => -1,
        };
        set
        {
            if (SelectedStitchGeometryModel == value)
            {
                return;
            }

            // Choosing 1 also forces Uniform to true. Values other than 0 and 1 leave the model
            // unchanged but still raise a notification.
            switch (value)
            {
                case 0:
                    YarnTypeViewModel.StitchGeometryViewModel.StitchGeometryModel = StitchGeometryType.Standard;
                    break;
                case 1:
                    YarnTypeViewModel.StitchGeometryViewModel.StitchGeometryModel = StitchGeometryType.M1Like;
                    YarnTypeViewModel.StitchGeometryViewModel.Uniform = true;
                    break;
                default:
                    break;
            }

            OnAutoPropertyChanged();
        }
    }

    public Color PreviewColor
    {
        get => YarnTypeViewModel.PreviewColor.Color;
        set
        {
            if (PreviewColor == value)
            {
                return;
            }
            // Wraps the WPF color in a new DataColor. If the yarn type then raises Changed with
            // PreviewColor, OnYarnTypeViewModelChanged notifies this property as well.
            YarnTypeViewModel.PreviewColor = new DataColor(value);
            OnAutoPropertyChanged();
        }
    }

    #endregion Properties

    #region Protected Methods

    protected override bool OnOk()
    {
        return true;
    }

    public override void Cleanup()
    {
        // The base cleanup runs first. Then the detail bitmap handler is cleaned up and each
        // subscription made in the constructor is removed, so these handlers stop running.
        base.Cleanup();
        DetailBitmapYarnTextureUiHandlerViewModel.Cleanup();
        YarnTypeViewModel.Changed -= OnYarnTypeViewModelChanged;
        YarnTypeViewModel.PlieCollection.RemoveCollectionChanged(OnPlieCollectionChanged);
        YarnTypeViewModel.StitchGeometryViewModel.Changed -= OnStitchGeometryViewModelChanged;
        YarnTypeViewModel.YarnColorCollectionViewModel.PreviewColorVariantChanged -= this.OnPreviewColorVariantChanged;

        foreach (var plieWrapperViewModel in YarnPlieWrapperViewModels)
        {
            plieWrapperViewModel.Cleanup();
        }

        // The controller exists only if PreviewColorEditorController was read. It is closed before
        // its Closed handler is detached.
        if (previewColorEditorController != null)
        {
            previewColorEditorController.Close();
            previewColorEditorController.Closed -= this.PreviewColorEditorControllerOnClosed;
        }
    }

    #endregion Protected Methods

    #region Public Methods

    public void SetPlieColors()
    {
        uint[] colors =
            [
            0xFFFFFFFF, 0xFF0000FF, 0xFF00FF00, 0xFFFF0000, 0xFF00FFFF, 0xFFFF00FF, 0xFFFFFF00, 0xFF8000FF, 0xFF0080FF, 0xFF8080FF, 0xFF80FF00, 0xFF00FF80, 0xFF80FF80, 0xFFFF8000, 0xFFFF0080, 0xFFFF8080, 0xFF80FFFF, 0xFFFF80FF, 0xFFFFFF80
            ];

        // Only entries of type PlieStartPositionWrapperViewModel are colored. The ply index picks
        // a table entry modulo the table length, so with 19 entries, index 20 uses entry 1.
        foreach (PlieStartPositionWrapperViewModel item in PlieStartPositionWrapperViewModels.OfType<PlieStartPositionWrapperViewModel>())
        {
            int colorIdx = item.PlieStartParameterViewModel.YarnPlieViewModel.Index % colors.Length;

            item.Color = ColorFromLong(colors[colorIdx]);
        }

    }
    #endregion Public Methods

    #region Private Methods

    private void OnPlieCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:

                // OfType skips any item that is not an IYarnPlieViewModel; Reset, Replace and Move
                // actions are ignored.
                if (e.NewItems != null)
                    foreach (IYarnPlieViewModel newPlieViewModel in e.NewItems.OfType<IYarnPlieViewModel>())
                    {
                        YarnPlieWrapperViewModels.Add(new YarnPlieWrapperViewModel(this, newPlieViewModel));
                    }
                break;
            case NotifyCollectionChangedAction.Remove:

                if (e.OldItems != null)
                    foreach (IYarnPlieViewModel oldItem in e.OldItems.OfType<IYarnPlieViewModel>())
                    {
                        // If no wrapper matches, wrapper is null and Remove(null) finds nothing to
                        // remove.
                        var wrapper = YarnPlieWrapperViewModels.FirstOrDefault(itm => itm.YarnPlieViewModel == oldItem);
                        wrapper?.Cleanup();
                        YarnPlieWrapperViewModels.Remove(wrapper);
                    }
                break;
            default:
                break;
        }
    }

    private void OnYarnTypeViewModelChanged(object sender, EventArgs<YarnTypeDataProperties> e)
    {
        // Only PreviewColor and InvertRotationDirection changes become notifications for the
        // matching dialog properties; other yarn type changes are ignored here.
        switch (e.Argument)
        {
            case YarnTypeDataProperties.PreviewColor:
                OnPropertyChanged(() => PreviewColor);
                break;
            case YarnTypeDataProperties.InvertRotationDirection:
                OnPropertyChanged(() => SelectedYarnPlyingModel);
                break;
            default:
                break;
        }
    }

    private void OnStitchGeometryViewModelChanged(object sender, EventArgs<StitchGeometryDataProperties> e)
    {
        switch (e.Argument)
        {
            case StitchGeometryDataProperties.StitchGeometryModel:
                OnPropertyChanged(() => SelectedStitchGeometryModel);
                break;
            default:
                break;
        }
    }

    private bool OnRemovePlieCommandCanExecute(YarnPlieWrapperViewModel obj)
    {
        return YarnTypeViewModel.PlieCollection.Count > 1;
    }

    private void OnRemovePlieCommandExecute(YarnPlieWrapperViewModel itemToRemove)
    {
        YarnTypeViewModel.RemovePlie(itemToRemove.YarnPlieViewModel);
    }

    private void OnAddPlieCommandExecute()
    {
        YarnTypeViewModel.AddNewPlie();

    }

    private void OnCloseBackgroundPopupCommandExecute()
    {
        IsPreviewColorEditorVisible = false;
    }

    private void PreviewColorEditorControllerOnClosed(object sender, EventArgs e)
    {
        IsPreviewColorEditorVisible = false;
    }
    private Color ColorFromLong(uint value)
    {
        // BitConverter.GetBytes returns the bytes in machine order. On a little-endian machine
        // bytes[3] is the highest byte, so 0x11223344 gives alpha 0x11, red 0x22, green 0x33 and
        // blue 0x44.
        var bytes = BitConverter.GetBytes(value);
        return Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
    }
  
    #endregion Private Methods

    #region Fields

    private PreviewColorEditorController previewColorEditorController;
    private bool isPreviewColorEditorVisible;
    /// <summary>
    /// May be null. In that case IsReadOnlyVisible is false and IsReadOnly always reads false.
    /// </summary>
    private readonly IRepositoryItemBase repositoryItemBase;

    #endregion Fields
}

#endregion View models
