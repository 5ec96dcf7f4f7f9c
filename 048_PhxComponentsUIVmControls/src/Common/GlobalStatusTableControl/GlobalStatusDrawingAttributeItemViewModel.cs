using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    /// <summary>
    /// One row of the global status table; its header, details and background come from these
    /// properties.
    /// </summary>
    public class GlobalStatusDrawingAttributeItemViewModel : BindingBase
    {
        public Color BackgroundColor
        {
            get 
            {
                // Each attribute kind maps to a group colour from the application defaults, so
                // rows of one group share a background.
                switch (DrawingAttributeKind)
                {
                    // other version: case DrawingAttributeKind.Unknown: (no such kind here)
                        // return Colors.Transparent;
                    // other version: case DrawingAttributeKind.Intarsia: (no such kind here)
                        // return ApplicationSettings.DefaultColors.ColorGroupIntarsia;
                    // other version: case DrawingAttributeKind.Transfer: (no such kind here)
                        // return ApplicationSettings.DefaultColors.ColorGroupTransfer;
                    case DrawingAttributeKind.KwLayer:
                        return ApplicationSettings.DefaultColors.ColorGroupKwLayer;
                  
                    // These four kinds of stitch length all share one group colour.
                    // other version: case DrawingAttributeKind.StitchLength_SublayerObject: (no such kind here)
                    // other version: case DrawingAttributeKind.SublayerAttribute_StitchLength: (no such kind here)
                    // other version: case DrawingAttributeKind.SublayerObject_StitchLength: (no such kind here)
                    // other version: case DrawingAttributeKind.StitchLength_NetObject: (no such kind here)
                        // return ApplicationSettings.DefaultColors.ColorGroupStitchLength;

                }
                // Kinds with no case above, including Unknown, get a transparent background.
                return Colors.Transparent;
            }  
        }
        public DrawingAttributeKind DrawingAttributeKind { get; set; }
        public bool IsDelete
        {
            get => isDelete;
            set
            {
                if (isDelete != value)
                {
                    isDelete = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        public object ItemDetails
        {
            get => itemDetails;
            set
            {
                if (itemDetails != value)
                {
                    itemDetails = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public object ItemHeader
        {
            get => itemHeader;
            set
            {
                if (itemHeader != value)
                {
                    itemHeader = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public Visibility CloseButtonVisibility 
        { 
            get => closeButtonVisibility;
            set 
            {
                closeButtonVisibility = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the list notifies bindings, but adding to or removing from the existing list
        /// does not.
        /// </summary>
        public List<IControlDataRepositoryItem<IControlDataBaseRw>> Items
        {
            get => items;
            set 
            {
                items = value;
                OnAutoPropertyChanged();
            }
        }

        #region Globals
        private Visibility closeButtonVisibility;
        private object itemDetails;
        private object itemHeader;
        private List<IControlDataRepositoryItem<IControlDataBaseRw>> items;
        private bool isDelete;
        #endregion Globals
    }
}
