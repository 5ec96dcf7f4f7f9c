/*
 * Picks the DataTemplate for a configuration page by the runtime type of its view model. Types are
 * tested in a fixed order and the first match returns its template property. Any other item,
 * including null, gets null.
 */
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.Configuration
{
    public class ConfigurationTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Assigned from outside; if a property is left unset, pages of its type get null as well.
        /// </summary>
        public DataTemplate CombClampPageDataTemplate { get; set; }
        public DataTemplate YarnCarrierPageDataTemplate { get; set; }
        public DataTemplate JacquardPageDataTemplate { get; set; }
        public DataTemplate KnittingAreaPageDataTemplate { get; set; }
        public DataTemplate FurtherPageDataTemplate { get; set; }
        public DataTemplate SintralPageDataTemplate { get; set; }
        public DataTemplate FormPageDataTemplate { get; set; }

        /// <summary>
        /// Order only matters if one page type derives from another: a subclass of
        /// CombClampPageViewModel would match the first test and get CombClampPageDataTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CombClampPageViewModel)
            {
                return this.CombClampPageDataTemplate;
            }
            if (item is YarnCarrierPageViewModel)
            {
                return this.YarnCarrierPageDataTemplate;
            }
            if (item is JacquardPageViewModel)
            {
                return this.JacquardPageDataTemplate;
            }
            if (item is KnittingAreaPageViewModel)
            {
                return this.KnittingAreaPageDataTemplate;
            }
            if (item is FurtherPageViewModel)
            {
                return this.FurtherPageDataTemplate;
            }
            if (item is SintralPageViewModel)
            {
                return this.SintralPageDataTemplate;
            }
            if (item is FormPageViewModel)
            {
                return this.FormPageDataTemplate;
            }

            // Returns null directly instead of deferring to base.SelectTemplate.
            return null;
        }
    }
}
