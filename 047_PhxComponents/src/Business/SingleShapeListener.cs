using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business;

/// <summary>
///  Listens for changes of a pending form and of its single shape and reports them, so that
///  UpdatePendingFormService rasterizes the form again (written: no file held this class).
/// </summary>
internal class SingleShapeListener
{
    /// <summary>
    ///  Creates the listener and subscribes to the pending form and its single shape.
    /// </summary>
    public SingleShapeListener(IPendingFormData pendingForm)
    {
        PendingForm = pendingForm;
        SingleShape = pendingForm.SingleShape;
        PendingForm.Changed += OnPendingFormChanged;
        if (SingleShape != null)
        {
            SingleShape.Changed += OnSingleShapeChanged;
            SingleShape.ShapeElementsCollectionChanged += OnSingleShapeChanged;
            SingleShape.RangeAttributeItemsCollectionChanged += OnSingleShapeChanged;
        }
    }

    /// <summary>
    ///  Raised with the single shape and whether the rasterize is forced (an explicit UpdateForm of
    ///  the pending form); other changes rasterize and keep the form when the result is unchanged.
    /// </summary>
    public event EventHandler<(ISingleShapeData, bool)> ChangeDetected;

    public IPendingFormData PendingForm { get; }

    public ISingleShapeData SingleShape { get; }

    /// <summary>
    ///  Releases the subscriptions.
    /// </summary>
    public void Close()
    {
        PendingForm.Changed -= OnPendingFormChanged;
        if (SingleShape != null)
        {
            SingleShape.Changed -= OnSingleShapeChanged;
            SingleShape.ShapeElementsCollectionChanged -= OnSingleShapeChanged;
            SingleShape.RangeAttributeItemsCollectionChanged -= OnSingleShapeChanged;
        }
    }

    void OnPendingFormChanged(object? sender, EventArgs<PendingFormDataProperties> e)
    {
        switch (e.Argument)
        {
            case PendingFormDataProperties.UpdateForm:
                ChangeDetected?.Invoke(this, (SingleShape, true));
                break;
            case PendingFormDataProperties.StartDataForRasterize:
            case PendingFormDataProperties.StartDataForRasterizeSource:
            case PendingFormDataProperties.PickupAfterPressOffForRasterize:
                ChangeDetected?.Invoke(this, (SingleShape, false));
                break;
        }
    }

    void OnSingleShapeChanged<T>(object? sender, T e)
    {
        ChangeDetected?.Invoke(this, (SingleShape, false));
    }
}
