/*
 * Shows a background reference image on a canvas, mirroring its position, rotation and scale from
 * a table item view model and writing moves and rotations back to it. The constructor copies the
 * initial placement and subscribes to item changes of the background image and, if one exists, of
 * its stitch density. It also subscribes to transaction start and close events on the transaction
 * manager. Scale changes are not applied at once: they set a flag in UpdateKindAfterTransaction,
 * which is cleared when a transaction starts and, on close, triggers ScaleImage before being
 * cleared again. Needles or rows changes instead flag the owning GksViewViewModelBase, and Cleanup
 * removes each subscription made here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;

public sealed class ReferenceImageViewModel : ResizeRotateViewModelBase, ISelectable
{
    /// <summary>
    /// Captured once in AttachEvents. When non-null, ScaleImage derives the size from stitch
    /// density and resizing is disabled. Cleanup unsubscribes this same instance.
    /// </summary>
    private ITableItemStitchDensityViewModel attachedStitchDensity;

    /// <summary>
    /// Flags collected during a transaction. Only BackgroundImageScaleFactor is read, in
    /// OnTransactionClosed.
    /// </summary>
    public UpdateKindAfterTransaction UpdateKindAfterTransaction { get; set; }

    public ITableItemBackgroundImageViewModel TableItemBackgroundImageViewModel { get; }

    private double imageHeight;
    private double imageWidth;

    public double ImageWidth
    {
        get => this.imageWidth;
        set
        {
            // Changes under 0.01 are ignored, which avoids notifications. A negative value becomes
            // 1, so -5 is stored as 1.
            if (Math.Abs(this.imageWidth - value) < 0.01) return;
            if (value < 0) value = 1;
            this.imageWidth = value;
            this.OnAutoPropertyChanged();
        }
    }

    public double ImageHeight
    {
        get => this.imageHeight;
        set
        {
            if (Math.Abs(this.imageHeight - value) < 0.01) return;
            if (value < 0) value = 1;
            this.imageHeight = value;
            this.OnAutoPropertyChanged();
        }
    }

    public string Title { get; set; }

    public GksViewViewModelBase GksViewViewModelBase { get; }

    /// <summary>
    /// Read through on every access, so it follows the current image key of the table item.
    /// </summary>
    public Key16 TableItemBackgroundImageKey => TableItemBackgroundImageViewModel.ImageKey;
    public ImageSource ReferenceImage { get; }

    private bool isSelected;
    private bool canResize;

    public bool IsSelected
    {
        get => this.isSelected;
        set
        {
            if (IsSelected == value) return;

            this.isSelected = value;
                
            this.OnAutoPropertyChanged();
        }
    }

    public bool CanResize
    {
        get => this.canResize;
        set
        {
            if (value == this.canResize) return;
            this.canResize = value;
            this.OnAutoPropertyChanged();
        }
    }

    public ReferenceImageViewModel(
        ITableItemBackgroundImageViewModel tableItemBackgroundImageViewModel, 
        ImageSource referenceImage,
        GksViewViewModelBase gksViewViewModelBase,
        string title)
    {
        TableItemBackgroundImageViewModel = tableItemBackgroundImageViewModel;
        ReferenceImage = referenceImage;
        GksViewViewModelBase = gksViewViewModelBase;

        // Placement is copied once here. Later changes arrive through
        // TableItemBackgroundImageViewModelOnItemChanged.
        Left  = TableItemBackgroundImageViewModel.Position.X;
        Top   = TableItemBackgroundImageViewModel.Position.Y;
        NegatedAngle = TableItemBackgroundImageViewModel.RotationAngle;
        Title = title;

        AttachEvents();
        // Must run after AttachEvents, because ScaleImage branches on attachedStitchDensity.
        // Called earlier, a density-bound image would be treated as freely resizable.
        ScaleImage();

        // Cleanup removes these handlers. Without it, the transaction manager keeps this instance
        // reachable through its event lists.
        var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.TransactionStarted += OnTransactionStarted;
        transactionManager.TransactionClosed  += OnTransactionClosed;
    }

    private void AttachEvents()
    {
        TableItemBackgroundImageViewModel.ItemChanged += TableItemBackgroundImageViewModelOnItemChanged;
        var stitchDensityViewModel = TableItemBackgroundImageViewModel.StitchDensityItemViewModel;

        if (stitchDensityViewModel is not null)
        {
            attachedStitchDensity = stitchDensityViewModel;
            attachedStitchDensity.ItemChanged += OnStitchDensityViewModelItemChanged;
        }
    }

    private void OnStitchDensityViewModelItemChanged(object sender, EventArgs<TableItemRefStitchDensityProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefStitchDensityProperties.Needles:
            case TableItemRefStitchDensityProperties.Rows:
                // Only Needles and Rows changes matter. They ask the parent view to refresh
                // background images after the transaction, rather than rescaling here.
                GksViewViewModelBase.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                break;
        }
    }
        
    private void OnTransactionClosed(object? sender, EventArgs<TransactionId> e)
    {
        // Only a scale-factor change recorded during the transaction causes a rescale. The flags
        // are then cleared so the next transaction starts empty.
        if (UpdateKindAfterTransaction.HasFlag(UpdateKindAfterTransaction.BackgroundImageScaleFactor)) ScaleImage();

        UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
    }

    private void OnTransactionStarted(object? sender, EventArgs<TransactionId> e)
    {
        // Drops flags left over from changes made outside any transaction.
        UpdateKindAfterTransaction = UpdateKindAfterTransaction.Ignore;
    }

    private void ScaleImage()
    {
        // The size is pixel size × StitchDensityTo / Needles horizontally and / Rows vertically.
        // For example, with StitchDensityTo 10, Needles 20 and Rows 40, a 200×100 bitmap becomes
        // 100×25. A source that is not a BitmapSource keeps its previous size.
        if (attachedStitchDensity is not null)
        {
            CanResize = false;

            var localNeedles = attachedStitchDensity.Needles; 
            var localRowsAtDefaultHeight = attachedStitchDensity.Rows;

            var globalRowHeight = GksViewViewModelBase.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            var horisontalScaleFactor = globalRowHeight / localNeedles;
            var verticalScaleFactor   = globalRowHeight / localRowsAtDefaultHeight;

            if (ReferenceImage is BitmapSource bitmapSource1)
            {
                // Both steps go through the property setters, so the raw pixel size is briefly
                // published before the scaled one.
                ImageWidth  = bitmapSource1.PixelWidth;
                ImageHeight = bitmapSource1.PixelHeight;

                ImageWidth  *= horisontalScaleFactor;
                ImageHeight *= verticalScaleFactor;
            }
        }
        else
        {
            CanResize = true;

            // Abs(...) <= 0.0 holds only when a factor is exactly 1.0. When both factors are
            // exactly 1, the size resets to pixels. Otherwise it uses ReferenceImage.Width/Height
            // (device-independent units) times the factors, so Width 400 with ScaleX 0.5 gives
            // 200.
            if (Math.Abs(TableItemBackgroundImageViewModel.ScaleX - 1.0) <= 0.0 &&
                Math.Abs(TableItemBackgroundImageViewModel.ScaleY - 1.0) <= 0.0)
            {
                ResetScalingSize();
                return;
            }

            ImageWidth  = ReferenceImage.Width * TableItemBackgroundImageViewModel.ScaleX;
            ImageHeight = ReferenceImage.Height * TableItemBackgroundImageViewModel.ScaleY;
        } 
    }

    private void TableItemBackgroundImageViewModelOnItemChanged(object sender, EventArgs<TableItemRefBackgroundImageProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefBackgroundImageProperties.Position:
                Left = TableItemBackgroundImageViewModel.Position.X;
                Top  = TableItemBackgroundImageViewModel.Position.Y;
                break;

            case TableItemRefBackgroundImageProperties.ScaleX:
            case TableItemRefBackgroundImageProperties.ScaleY:
                // Deferred until the transaction closes, so ScaleX and ScaleY edited in one
                // transaction cause a single rescale.
                UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImageScaleFactor;
                break;

            case TableItemRefBackgroundImageProperties.RotationAngle:
                // The table's rotation angle is copied unchanged into NegatedAngle.
                NegatedAngle = TableItemBackgroundImageViewModel.RotationAngle;
                break;

            // case TableItemRefBackgroundImageProperties.Transparency: (other version: TableItemRefBackgroundImageProperties holds no Transparency)
                // GksViewViewModelBase.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                // break;

            // case TableItemRefBackgroundImageProperties.Filename: (other version: TableItemRefBackgroundImageProperties holds no Filename)
                // GksViewViewModelBase.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.BackgroundImages;
                // break;

            // case TableItemRefBackgroundImageProperties.Description: (other version: TableItemRefBackgroundImageProperties holds no Description)
                // break;
        }
    }

    public override void MoveCompleted(Point point)
    {
        TableItemBackgroundImageViewModel.Position = point.ToPosition();
    }

    public override void RotationCompleted(double angle)
    {
        // The cast truncates toward zero, so 45.7 is stored as 45 and -12.9 as -12.
        TableItemBackgroundImageViewModel.RotationAngle = (int)angle;
    }

    public override void Cleanup()
    {
        base.Cleanup();
            
        // Each handler attached in the constructor and AttachEvents is removed here.
        TableItemBackgroundImageViewModel.ItemChanged -= TableItemBackgroundImageViewModelOnItemChanged;

        if (attachedStitchDensity is not null)
        {
            attachedStitchDensity.ItemChanged -= OnStitchDensityViewModelItemChanged;
        }

        var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.TransactionStarted -= OnTransactionStarted;
        transactionManager.TransactionClosed  -= OnTransactionClosed;
    }

    public void ResetScalingSize()
    {
        // Images that are not a BitmapSource leave the current size unchanged.
        if (ReferenceImage is not BitmapSource bitmapSource) return;

        ImageWidth = bitmapSource.PixelWidth;
        ImageHeight = bitmapSource.PixelHeight;
    }
}
