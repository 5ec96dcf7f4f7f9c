/*
 * View model for the print-preview dialog. It works like the default-layout view model, but it
 * initializes the print-properties control in preview mode. It takes its title from a shape
 * collection assigned from outside instead of from global status.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System.IO;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Shape.Print.PrintPreview
{
    [HelpTopic(HelpTopicId.DialogPrintPreview)]
    public class PrintPreviewViewModel : DialogViewModelBase
    {
        private UserControls.IPrintProperties printProperties;

        public PrintPreviewViewModel(Window parent)
        {
            this.Parent = parent;
        }

        public Window Parent { get; }

        public FrameworkElement PrintPreviewControl
        {
            get
            {
                // The control is built on first access and cached, with the preview mode and the
                // parent window set before its View is returned.
                if (printProperties == null)
                {
                    printProperties = DependencyInjectionFactory.GetInstance<UserControls.IPrintProperties>();
                    printProperties.InitViewModel(UserControls.PrintMode.PrintPreview, Parent);
                }
                return printProperties.View;
            }
        }

        public string Title
        {
            get
            {
                // ShapeCollectionViewModel is null until the dialog's Init assigns it, so reading
                // Title before that throws.
                string title = ShapeCollectionViewModel.ShapeCollection.MetaData.Name;
                // A name without an extension gets ".sgsf" appended, for example "Back" becomes
                // "Back.sgsf".
                if (string.IsNullOrEmpty(Path.GetExtension(title)))
                {
                    title = title + ".sgsf";
                }
                return Translation["DialogPrintPreviewTitle"] + " - " + title;
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so a title already bound is not
        /// refreshed when this is reassigned.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; set; }

        protected override void ShowHelpCommandExecute()
        {
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(GetHelpTopic().TopicId));
        }

        protected override bool OnOk()
        {
            return false;
        }
    }
}
