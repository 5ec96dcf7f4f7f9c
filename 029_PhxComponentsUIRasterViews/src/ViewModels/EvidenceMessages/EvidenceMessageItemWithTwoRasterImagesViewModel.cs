/*
 * Divides one evidence message's pins between two raster images, using the needle search-area
 * filter of the secondary host. Pins whose row appears in that filter go to the second image; all
 * other needle and control-data pins go to the first. Both methods walk AllEvidencePinModels and
 * turn needle pins and control-data pins into UI pin models at virtual positions, dropping any
 * other pin kind. The first image maps positions through the main host, and the second maps them
 * through the secondary host's own mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages
{
    public class EvidenceMessageItemWithTwoRasterImagesViewModel : EvidenceMessageItemViewModel
    {
        public EvidenceMessageItemWithTwoRasterImagesViewModel(EvidenceMessagesWithTwoRasterImagesViewModel parentViewModel,
            Guid sourceStateId, IEvidenceMessageData evidenceMessageData)
            : base(parentViewModel, sourceStateId, evidenceMessageData)
        {
            // The parent is kept with its concrete type so both pin methods can reach
            // HostWithSecondaryRasterImage and its NeedleSearchAreaFilter.
            EvidenceMessageWithTwoRasterImagesViewModel = parentViewModel;
        }

        public EvidenceMessagesWithTwoRasterImagesViewModel EvidenceMessageWithTwoRasterImagesViewModel { get; }

        /// <summary>
        /// This is the complement of CreateEvidenceUiPinModelsOfSecondRasterImage. A needle or
        /// control-data pin is skipped here exactly when its row id is among the filtered rows, so
        /// a pin that passes both filter checks is offered to only one of the two images.
        /// </summary>
        public override IList<EvidencePinModelBase> CreateEvidenceUiPinModelsOfFirstRasterImage()
        {
            var resultList = new List<EvidencePinModelBase>();

            var rasterView = EvidenceMessageWithTwoRasterImagesViewModel.HostWithSecondaryRasterImage;
            var rvm = EvidenceMessagesViewModel.Host;
            // Control-data pins carry only a row id, so the state's first column supplies the X
            // part of the lookup position, and only the resulting Y is used.
            var columnId = EvidenceMessagesViewModel.Host.StateData.FirstColumn.ColumnId;

            foreach (var pinModel in AllEvidencePinModels)
            {
                var nodeNeedlePinModel = pinModel as EvidenceNeedlePinModel;
                if (nodeNeedlePinModel != null)
                {
                    var rowId = nodeNeedlePinModel.StateNeedlePositionById.Y;
                    // The filtered rows are queried again for every pin, so the filter's current
                    // state at call time decides the split.
                    if (rasterView.NeedleSearchAreaFilter.GetFilteredRows().Any(d => d.RowId == rowId)) // do not show pins within filtered search areas
                    {
                        continue;
                    }
                    // A state position with no virtual position in the main host yields null, and
                    // that pin is left out rather than placed at a default point.
                    var position = rvm.GetVirtualPositionByUniqueStatePosition(nodeNeedlePinModel.StateNeedlePositionById);
                    if (!position.HasValue)
                        continue;
                    var needlePin = new EvidenceUiNeedlePinModel(position.ToPoint(), nodeNeedlePinModel.StateNeedlePositionById,
                        nodeNeedlePinModel.PinClassification, nodeNeedlePinModel.Comment, nodeNeedlePinModel.EvidenceMessageDataBackReferenceRectangles)
                    {
                        IsHighlighted = nodeNeedlePinModel.IsHighlighted
                    };
                    resultList.Add(needlePin);
                    // Without this continue, the loop would go on to test the pin as a
                    // control-data pin as well.
                    continue;
                }

                var rowControlDataPinModel = pinModel as EvidenceControlDataPinModel;
                if (rowControlDataPinModel != null)
                {
                    var rowId = rowControlDataPinModel.StateRowPositionById;
                    if (rasterView.NeedleSearchAreaFilter.GetFilteredRows().Any(d => d.RowId == rowId)) // do not show pins within filtered search areas
                    {
                        continue;
                    }
                    var uniqueStatePosition = new Position<uint>(columnId, rowControlDataPinModel.StateRowPositionById);
                    // The null-conditional turns a missing mapping into a null Y. For example,
                    // with first column 3 and row 17 the lookup is (3, 17), and only its Y becomes
                    // the pin's vertical position.
                    var yPositionInRasterImage = rvm.GetVirtualPositionByUniqueStatePosition(uniqueStatePosition)?.Y;
                    if (yPositionInRasterImage != null)
                    {
                        var controlDataPin =
                            new EvidenceUiControlDataPinModel(yPositionInRasterImage.Value,
                                rowControlDataPinModel.StateRowPositionById,
                                rowControlDataPinModel.PinClassification, rowControlDataPinModel.Comment, rowControlDataPinModel.RasterImageControlDataKind, null)
                            {
                                IsHighlighted = rowControlDataPinModel.IsHighlighted
                            }; 
                        // The control-data pin is added only when a Y was found. A row that has no
                        // mapping adds nothing.
                        resultList.Add(controlDataPin);
                    }
                }

                // let other pins out

            }

            return resultList;
        }

        /// <summary>
        /// Mirrors the first-image method with the filter test negated, and positions come from the
        /// secondary host's own mapping. If the filter returns no rows, this list is empty and
        /// every needle and control-data pin goes to the first image.
        /// </summary>
        public IList<EvidencePinModelBase> CreateEvidenceUiPinModelsOfSecondRasterImage()
        {
            var resultList = new List<EvidencePinModelBase>();

            var columnId = EvidenceMessagesViewModel.Host.StateData.FirstColumn.ColumnId;
            var rasterView = EvidenceMessageWithTwoRasterImagesViewModel.HostWithSecondaryRasterImage;

            foreach (var pinModel in AllEvidencePinModels)
            {
                var nodeNeedlePinModel = pinModel as EvidenceNeedlePinModel;
                if (nodeNeedlePinModel != null)
                {
                    var rowId = nodeNeedlePinModel.StateNeedlePositionById.Y;
                    if (!rasterView.NeedleSearchAreaFilter.GetFilteredRows().Any(d => d.RowId == rowId)) // show only pins within filtered search areas
                    {
                        continue;
                    }
                    // The secondary image has its own layout, so the main host's mapping would
                    // place pins wrongly here.
                    var position = rasterView.GetVirtualPositionByUniqueStatePositionBySecondaryRasterImage(nodeNeedlePinModel.StateNeedlePositionById);

                    if (!position.HasValue)
                        continue;
                    var needlePin = new EvidenceUiNeedlePinModel(position.ToPoint(), nodeNeedlePinModel.StateNeedlePositionById,
                        nodeNeedlePinModel.PinClassification, nodeNeedlePinModel.Comment, nodeNeedlePinModel.EvidenceMessageDataBackReferenceRectangles)
                    {
                        IsHighlighted = nodeNeedlePinModel.IsHighlighted
                    };
                    resultList.Add(needlePin);

                    continue;
                }

                var rowControlDataPinModel = pinModel as EvidenceControlDataPinModel;
                if (rowControlDataPinModel != null)
                {
                    var rowId = rowControlDataPinModel.StateRowPositionById;
                    if (!rasterView.NeedleSearchAreaFilter.GetFilteredRows().Any(d => d.RowId == rowId)) // show only pins within filtered search areas
                    {
                        continue;
                    }
                    var uniqueStatePosition = new Position<uint>(columnId, rowControlDataPinModel.StateRowPositionById);
                    // The X comes from the first column, as in the first-image method, and only
                    // the Y from the secondary mapping is kept.
                    var yPositionInRasterImage = rasterView.GetVirtualPositionByUniqueStatePositionBySecondaryRasterImage(uniqueStatePosition)?.Y;
                    if (yPositionInRasterImage != null)
                    {
                        var controlDataPin =
                            new EvidenceUiControlDataPinModel(yPositionInRasterImage.Value,
                                rowControlDataPinModel.StateRowPositionById,
                                rowControlDataPinModel.PinClassification, rowControlDataPinModel.Comment, rowControlDataPinModel.RasterImageControlDataKind, null)
                            {
                                IsHighlighted = rowControlDataPinModel.IsHighlighted
                            };
                        resultList.Add(controlDataPin);
                    }
                }

                // let other pins out

            }

            // Pins that are neither needle nor control-data pins never reach either list.
            return resultList;
        }
    }
}
