/*
 * Extends the evidence message view model with pin models for a second raster image. After the
 * base update, each selected item that has pins visible and is of the two-image item type supplies
 * pins for the second image. Needle and control-data pins are rebuilt as new instances and stored
 * as one selection. Setting that selection raises change notifications for it and for two
 * type-filtered views of it. The factory override makes every created item the two-image type,
 * which is what the update's type filter needs.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.UI.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

/// <summary>
/// View model for multiple evidence messages which supports two overlay raster images.
/// </summary>
public class EvidenceMessagesWithTwoRasterImagesViewModel : EvidenceMessagesViewModel
{
    /// <summary>
    /// Stays null until the first update runs, and again after Cleanup.
    /// </summary>
    private IReadOnlyCollection<EvidencePinModelBase>? selectedSecondaryRasterImageEvidenceLocationModels;

    public EvidenceMessagesWithTwoRasterImagesViewModel(IEvidenceMessageHostBase host) : base(host)
    {
    }

    /// <summary>
    /// Setting this raises no property-change notification.
    /// </summary>
    public IRasterImage? SecondaryRasterImage
    {
        get;
        set;
    }

    /// <summary>
    /// Null when the host does not implement the secondary-image host interface.
    /// </summary>
    public IEvidenceMessageHostWithSecondaryRasterImage? HostWithSecondaryRasterImage => Host as IEvidenceMessageHostWithSecondaryRasterImage;

    /// <summary>
    /// One single collection of all currently selected <see cref="EvidencePinModelBase"/> on the <see cref="SecondaryRasterImage"/>.
    /// </summary>
    public IReadOnlyCollection<EvidencePinModelBase>? SelectedEvidencePinModelBasesOfSecondaryRasterImage
    {
        get => selectedSecondaryRasterImageEvidenceLocationModels;
        set
        {
            // For a List this Equals compares references, so each new list from the update raises
            // notifications even when its contents match; setting null twice returns early.
            if (Equals(selectedSecondaryRasterImageEvidenceLocationModels, value))
            {
                return;
            }

            selectedSecondaryRasterImageEvidenceLocationModels = value;
            OnAutoPropertyChanged();

            // Both filtered properties are computed from this selection, so bindings to them must
            // be refreshed here as well.
            OnPropertyChanged(() => SelectedEvidenceControlDataPinModelsCdAreaOfSecondaryRasterImage);
            OnPropertyChanged(() => SelectedEvidenceNeedlePinModelsNdAreaOfSecondaryRasterImage);
        }
    }

    /// <summary>
    /// Builds a new list on every get and returns null while the selection is null; a mixed
    /// selection of one needle pin and two control-data pins yields two items here.
    /// </summary>
    public IReadOnlyCollection<EvidenceUiControlDataPinModel>? SelectedEvidenceControlDataPinModelsCdAreaOfSecondaryRasterImage => SelectedEvidencePinModelBasesOfSecondaryRasterImage?.OfType<EvidenceUiControlDataPinModel>().ToList();

    public IReadOnlyCollection<EvidenceUiNeedlePinModel>? SelectedEvidenceNeedlePinModelsNdAreaOfSecondaryRasterImage => SelectedEvidencePinModelBasesOfSecondaryRasterImage?.OfType<EvidenceUiNeedlePinModel>().ToList();

    /// <inheritdoc />
    public override void Cleanup()
    {
        // Clearing through the setter releases the pin models and notifies all three selection
        // properties.
        SelectedEvidencePinModelBasesOfSecondaryRasterImage = null;
        base.Cleanup();
    }

    public override void UpdateShownUiPinModelsEvidenceMessageModels()
    {
        // The base update runs before the secondary-image pins are built.
        base.UpdateShownUiPinModelsEvidenceMessageModels();

        var combinedEvidenceLocationModels = new List<EvidencePinModelBase>();
        // Convert Evidence Data to UI Models
        foreach (var evidenceMessageItem in SelectedEvidenceMessageItems.Where(d => d.ArePinModelsVisible).OfType<EvidenceMessageItemWithTwoRasterImagesViewModel>())
        {
            var evidenceLocationModels = evidenceMessageItem.CreateEvidenceUiPinModelsOfSecondRasterImage();
            combinedEvidenceLocationModels.AddRange(evidenceLocationModels);
        }

        var evidenceLocationModelsFinal = new List<EvidencePinModelBase>();
        // Pins that are neither needle nor control-data pins are left out of the final selection.
        foreach (var evidenceLocationModel in combinedEvidenceLocationModels)
        {
            // little bit boring, because we have to create our own view models for the uis
            if (evidenceLocationModel is EvidenceUiNeedlePinModel evidenceUiNeedlePinModel)
            {
                // The new instance takes the source's values through its constructor and keeps its
                // IsHighlighted state.
                evidenceLocationModelsFinal.Add(new EvidenceUiNeedlePinModel(evidenceUiNeedlePinModel.UiNeedlePosition, evidenceUiNeedlePinModel.StateNeedlePositionById, evidenceUiNeedlePinModel.PinClassification, evidenceUiNeedlePinModel.Comment, evidenceUiNeedlePinModel.EvidenceMessageDataBackReferenceRectangles) { IsHighlighted = evidenceUiNeedlePinModel.IsHighlighted });
            }
            else if (evidenceLocationModel is EvidenceUiControlDataPinModel evidenceUiControlDataPinModel)
            {
                evidenceLocationModelsFinal.Add(new EvidenceUiControlDataPinModel(evidenceUiControlDataPinModel.UiRowPosition, evidenceUiControlDataPinModel.StateRowPositionById, evidenceUiControlDataPinModel.PinClassification, evidenceUiControlDataPinModel.Comment, evidenceUiControlDataPinModel.RasterImageControlDataKind, evidenceUiControlDataPinModel.EvidenceMessageDataBackReferenceRectangles) { IsHighlighted = evidenceUiControlDataPinModel.IsHighlighted });
            }
        }

        // Assigning through the setter raises the change notifications.
        SelectedEvidencePinModelBasesOfSecondaryRasterImage = evidenceLocationModelsFinal;
    }

    /// <summary>
    /// The update's OfType filter only finds items created as this type.
    /// </summary>
    protected override EvidenceMessageItemViewModel CreateEvidenceMessageItemViewModel(Guid stateDataBaseId, IEvidenceMessageData evidenceMessage) => new EvidenceMessageItemWithTwoRasterImagesViewModel(this, stateDataBaseId, evidenceMessage);
}
