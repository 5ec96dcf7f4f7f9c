/*
 * Shared bindable base for print page view models. It holds the header and footer
 * OutlinesOrderingPanel instances that derived classes create, exposes them read-only for binding,
 * and carries a shape collection view model and pager text.
 */
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI
{
    internal class PrintViewModelBase : BindingBase
    {
        protected OutlinesOrderingPanel panelHeader;
        protected OutlinesOrderingPanel panelFooter;

        private IShapeCollectionViewModel shapeCollectionViewModel;

        public IShapeCollectionViewModel ShapeCollectionViewModel
        {
            get { return this.shapeCollectionViewModel; }
            // This raises its change notification on every assignment without comparing the old
            // and new values.
            set
            {
                this.shapeCollectionViewModel = value;

                this.OnPropertyChanged("View");
            }
        }

        private string pagerInfo;
        public string PagerInfo
        {
            get { return this.pagerInfo; }
            set 
            {
                // Strings compare by value here, so reassigning equal text raises no notification.
                if (this.pagerInfo != value)
                {
                    this.pagerInfo = value; 
                    this.OnAutoPropertyChanged("PagerInfo");
                }
            }
        }

        public OutlinesOrderingPanel PanelHeader
        {
            get { return this.panelHeader; }
        }

        public OutlinesOrderingPanel PanelFooter
        {
            get { return this.panelFooter; }
        }
    }
}
