namespace Phx.Components.UI.VmControls.Common.RowRangeMarkSelection {
    using Phx.Components.Core.VmControls;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.UI.RasterViews.Common.Services.Markers;
    using Phx.Components.UI.VmControls.Common.StartConfig;
    using Phx.Components.UI.VmControls.PatternConfig.Steps;
    using Phx.Components.UI.VmControls.RawPatternData;
    using Phx.Components.UI.VmControls.RawPatternData.RawPatternDataContainer;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    
    /// <summary>
    /// RowRangeMarkSelectionController
    /// </summary>
    public class RowRangeMarkSelectionController {
        
        RowRangeMarkSelectionViewModel viewModel;
        
        RowRangeMarkSelectionView view;
        
        public event EventHandler Changed {
            add {
                this.viewModel.Changed += value;
            }
            remove {
                this.viewModel.Changed -= value;
            }
        }
        
        public RowRangeMarkSelectionController() {
            this.Init();
        }
        
        public System.Windows.FrameworkElement View {
            get {
                return this.view ?? (this.view = new RowRangeMarkSelectionView());
            }
        }
        
        public IModuleData ModuleData {
            set {
                this.viewModel.ModuleData = value;
            }
        }
        
        public IEnumerable<RowRangeMarkGroupViewModel> RowRangeMarkGroups {
            get {
                return this.viewModel.RowRangeMarks.Where(itm => itm.ListCollectionView.IsEmpty == false);
            }
        }
        
        public void Cleanup() {
            this.viewModel.Cleanup();
        }
        
        public void InitializeRowRangeMarks(IList<global::Phx.Components.Data.Key16> rowRangeMarkKeys) {
            this.viewModel.InitializeRowRangeMarks(rowRangeMarkKeys);
        }
        
        private void Init() {
            this.viewModel = new RowRangeMarkSelectionViewModel();
            this.View.DataContext = viewModel;
        }
    }
}
