/*
 * Hosts the yarn carrier configuration. The view model creates its own view and builds one child
 * view model per table (Yci, Ydi, Ypi, YcWidth, Yc), then binds the view to itself. The Yci, Ydi
 * and Ypi tables come straight from the pattern project data. The Yc and YcWidth tables come from
 * the first order in the pattern collection. Cleanup tears the children down before releasing the
 * view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.Yc;
using Phx.Components.UI.VmControls.Common.Tables.YcWidth;
using Phx.Components.UI.VmControls.Common.Tables.Yci;
using Phx.Components.UI.VmControls.Common.Tables.Ydi;
using Phx.Components.UI.VmControls.Common.Tables.Ypi;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierConfiguration
{
    public partial class YarnCarrierConfiguration : UserControlBase
    {
        public YarnCarrierConfiguration()
        {
            this.InitializeComponent();
        }
    }

    public class YarnCarrierConfigurationViewModel : ToolWindowContentViewModelBase
    {
        YarnCarrierConfiguration view;
        public YarnCarrierConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Each view model instance creates its own view and hands it out through View.
            this.view = new YarnCarrierConfiguration();

            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // Only the first order is used. With no pattern collection or an empty order
            // collection this is null, so the YcWidth view model below receives a null table and
            // the Yc view model a null order.
            var orderViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel?.OrderCollection.FirstOrDefault();
            this.TableYciControlViewModel = new TableYciControlViewModel(this.PatternProjectDataViewModel.TableYciViewModel);
            this.TableYdiControlViewModel = new TableYdiControlViewModel(this.PatternProjectDataViewModel.TableYdiViewModel);
            this.TableYpiControlViewModel = new TableYpiControlViewModel(this.PatternProjectDataViewModel.TableYpiViewModel);
            this.TableYcWidthControlViewModel = new TableYcWidthControlViewModel(this.PatternProjectDataViewModel, orderViewModel?.TableYcViewModel);
            this.TableYcControlViewModel = new TableYcControlViewModel(this.PatternProjectDataViewModel, orderViewModel);

            // Assigned only after every table view model exists, so bindings resolved from this
            // DataContext find them populated; the plain auto-properties raise no change
            // notification of their own.
            this.view.DataContext = this;
        }
        public FrameworkElement View => this.view;

        public override void Cleanup()
        {
            this.TableYciControlViewModel.Cleanup();
            this.TableYdiControlViewModel.Cleanup();
            this.TableYpiControlViewModel.Cleanup();
            this.TableYcWidthControlViewModel.Cleanup();
            this.TableYcControlViewModel.Cleanup();
            // The five children are cleaned first while still reachable; after this line View
            // returns null.
            this.view = null;
            base.Cleanup();
        }

        /// <summary> 
        /// Tabelle Yarn Carrier In 
        /// </summary>
        public TableYciControlViewModel TableYciControlViewModel { get; set; }
        /// <summary>
        /// Tabelle Yarn YcWidth
        /// </summary>
        public TableYcWidthControlViewModel TableYcWidthControlViewModel { get; set; }
        /// <summary>
        /// Tab le Yarn Carriers
        /// </summary>
        public TableYcControlViewModel TableYcControlViewModel { get; set; }

        /// <summary>
        /// Gets or sets the pattern project data view model.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }
        /// <summary>
        /// TableYdiControlViewModel
        /// </summary>
        public TableYdiControlViewModel TableYdiControlViewModel { get; set; }
        /// <summary>
        /// Tabelle Ypi 
        /// </summary>
        public TableYpiControlViewModel TableYpiControlViewModel { get; set; }
    }
}
