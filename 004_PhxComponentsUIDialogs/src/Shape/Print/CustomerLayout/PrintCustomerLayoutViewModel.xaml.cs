/*
 * View model for the customer-layout print dialog. Its print preview comes from an
 * IPrintProperties instance that is created on first access to PrintPreviewControl, set to
 * customer-layout mode with the parent window, and reused afterwards. Closing is forwarded to that
 * instance. Help opens through the base class when the main window is a ribbon window, and
 * otherwise through local help in a browser.
 */
using System.ComponentModel;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.UserControls;

namespace Phx.Components.UI.Dialogs.Shape.Print.CustomerLayout
{
    [HelpTopic(HelpTopicId.PrintingDialogForCustomerLayout)]
    public class PrintCustomerLayoutViewModel : DialogViewModelBase
    {
        private IPrintProperties printProperties;

        public PrintCustomerLayoutViewModel(Window parent)
        {
            Parent = parent;
        }

        public Window Parent { get; private set; }

        /// <summary>
        /// Lazy: the first read resolves IPrintProperties and initialises it, and later reads
        /// return the same view.
        /// </summary>
        public FrameworkElement PrintPreviewControl
        {
            get
            {
                if (printProperties == null)
                {
                    printProperties = DependencyInjectionFactory.GetInstance<IPrintProperties>();
                    printProperties.InitViewModel(PrintMode.CustomerLayout, Parent);
                }

                return printProperties.View;
            }
        }

        public override void ShowHelp()
        {
            // Only a ribbon main window uses the base help behaviour. Any other main window gets
            // local help opened in the browser at this dialog's help topic.
            var isRibbonWindow = Application.Current.MainWindow is RibbonWindow;
            if (isRibbonWindow)
            {
                base.ShowHelp();
                return;
            }

            var helpSystem = DependencyInjectionFactory.GetInstance<UI.IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(GetHelpTopic().TopicId));
        }

        /// <summary>
        /// Relies on PrintPreviewControl having been read, because printProperties is only assigned
        /// there.
        /// </summary>
        public void OnClosing(CancelEventArgs cancelEventArgs)
        {
            printProperties.OnClosing(cancelEventArgs);
        }

        /// <summary>
        /// Unlike ShowHelp, the help command always takes the local-help path, whatever the main
        /// window type.
        /// </summary>
        protected override void ShowHelpCommandExecute()
        {
            var helpSystem = DependencyInjectionFactory.GetInstance<UI.IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(GetHelpTopic().TopicId));
        }

        /// <summary>
        /// Always returns false and does no work.
        /// </summary>
        protected override bool OnOk()
        {
            return false;
        }
    }
}
