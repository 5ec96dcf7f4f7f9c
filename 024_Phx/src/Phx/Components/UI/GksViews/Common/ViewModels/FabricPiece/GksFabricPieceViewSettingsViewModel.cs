using System;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece
{
    /// <inheritdoc />
    public class GksFabricPieceViewSettingsViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// All expander states start false, so every section is collapsed until set.
        /// </summary>
        bool isKnittingRangeInfoExpanded;
        bool isShapeMarkSteppingInfoExpanded;
        /// <summary>
        /// Obsolete members can still be used, but each use raises a compiler warning.
        /// </summary>
        [Obsolete]
        bool isStartupInfoExpanded;
        bool isContourItemsSteppingInfoExpanded;
        [Obsolete]
        bool isSummaryInfoExpanded;
        /// <summary>
        /// This flag is separate from GksFabricPieceViewModel.IsSelected, and nothing here links
        /// the two.
        /// </summary>
        bool isSelected;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        public bool IsContourItemsSteppingInfoExpanded
        {
            get => isContourItemsSteppingInfoExpanded;
            set
            {
                // Every setter in this class raises a change only when the value differs, so
                // writing the same state again is silent.
                if (isContourItemsSteppingInfoExpanded == value)
                    return;

                isContourItemsSteppingInfoExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        public bool IsShapeMarkSteppingInfoExpanded
        {
            get => isShapeMarkSteppingInfoExpanded;
            set
            {
                if (IsShapeMarkSteppingInfoExpanded == value)
                    return;

                isShapeMarkSteppingInfoExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        [Obsolete]
        public bool IsSummaryInfoExpanded
        {
            get => isSummaryInfoExpanded;
            set
            {
                if (isSummaryInfoExpanded == value)
                    return;

                isSummaryInfoExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        [Obsolete]
        public bool IsStartupInfoExpanded
        {
            get => isStartupInfoExpanded;
            set
            {
                if (isStartupInfoExpanded == value)
                    return;

                isStartupInfoExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        public bool IsKnittingRangeInfoExpanded
        {
            get => isKnittingRangeInfoExpanded;
            set
            {
                if (isKnittingRangeInfoExpanded == value)
                    return;

                isKnittingRangeInfoExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="FabricPieceInfoViewModel"/> instance is expanded or not.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected == value)
                    return;

                isSelected = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion Properties
    }
}
