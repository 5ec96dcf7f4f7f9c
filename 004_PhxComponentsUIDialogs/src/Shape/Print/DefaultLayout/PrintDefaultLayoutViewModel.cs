/*
 * Backs the default-layout print dialog. The first read of PrintPreviewControl builds the
 * print-properties control in default-layout mode, with the owning window as parent. The title
 * joins a translated caption with the shape collection name of the pattern project held in global
 * status. Help prepares local help and then opens the topic from the HelpTopic attribute in a
 * browser.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using System.IO;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Shape.Print.DefaultLayout
{
    [HelpTopic(HelpTopicId.DialogPrintDefaultLayout)]
    public class PrintDefaultLayoutViewModel : DialogViewModelBase
    {
        private UserControls.IPrintProperties printProperties;

        public PrintDefaultLayoutViewModel(Window parent)
        {
            this.Parent = parent;
        }

        public Window Parent { get; }

        public FrameworkElement PrintPreviewControl
        {
            get
            {
                // The control is created and initialized only on the first read and then cached in
                // the field, so every later binding gets the same view instance.
                if (this.printProperties == null)
                {
                    this.printProperties = DependencyInjectionFactory.GetInstance<UserControls.IPrintProperties>();
                    this.printProperties.InitViewModel(UserControls.PrintMode.DefaultLayout, this.Parent);
                }

                return this.printProperties.View;
            }
        }

        public string Title
        {
            get
            {
                string title = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.PatternProjectData.ShapeCollection.MetaData.Name;
                // Path.GetExtension returns an empty string for a name with no extension, so
                // "Front" becomes "Front.sgsf" while "Front.xyz" is left unchanged.
                if (string.IsNullOrEmpty(Path.GetExtension(title)))
                {
                    title = title + ".sgsf";
                }

                return Phx.Translation.TranslationManager.Translation["DialogPrintDefaultTitle"] + " - " + title;
            }
        }

        protected override void ShowHelpCommandExecute()
        {
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            // The topic id comes from GetHelpTopic and is turned into a URI before the browser is
            // started.
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(GetHelpTopic().TopicId));
        }

        protected override bool OnOk()
        {
            return false;
        }
    }
}
