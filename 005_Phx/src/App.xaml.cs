/*
 * Sets up language and theme, then shows either the upload dialog directly or a login dialog
 * first, and shuts the application down once those modal dialogs return. A file path passed as the
 * last command-line argument is pre-filled into the upload. Without arguments, the credentials
 * stored through IInterProcessData decide whether login is skipped. The login view model writes
 * those same credentials, so a successful login is remembered for the next start.
 */
using System.Linq;
using System.Runtime;
using System.Text;
using Phx.Helper;
using Phx.Translation;
using Phx.View.UploadToPatternShop;
using System.Windows;
using System.Windows.Controls;
using Actipro.WPF.Controls.Ribbon;
using ActiproSoftware.Products;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.Theme;
using Phx.View;
using Phx.ViewModel;
using Phx.Components.Data;
using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Styles;

namespace Phx
{
    public partial class App
    {
        /// <summary>
        /// Overriding the metadata in the static constructor means it applies before any element is
        /// created. Int32.MaxValue milliseconds keeps a tooltip open as long as the pointer stays
        /// on it.
        /// </summary>
        static App()
        {
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                typeof(UIElement), new FrameworkPropertyMetadata(Int32.MaxValue));
        }

        public App()
        {
            // The application kind is set before any other setting is read here.
            ApplicationSettings.ApplicationKind = ApplicationKind.UploadToPatternShop;

            // JIT profile data is kept under the user's local storage directory.
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
        }

        internal void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            ActiproLicenseManager.RegisterLicense("Example Licensee", "YOUR-ACTIPRO-LICENSE-KEY");

            ApplicationSettings.UIDispatcher = Application.Current.Dispatcher;

            // Set language
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            // Set theme
            var themeToLoad = SupportedThemes.DefaultKnittingTheme;
            // The default knitting theme is used unless the shared data holds a non-empty theme ID
            // that matches one of the supported themes.
            Guid themeId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            if (!themeId.Equals(Guid.Empty)
                && SupportedThemes.Themes.Any(itm => itm.Id == themeId))
            {
                themeToLoad = SupportedThemes.Themes.First(itm => itm.Id == themeId);
            }

            ThemeLoader.LoadTheme(themeToLoad);

            // Only the last argument is used. The file name is the text after its last backslash,
            // so "patterns\shirt.spf" gives "shirt.spf". With no backslash the name stays empty,
            // and the upload later falls back to the main file's name.
            if (e.Args.Length > 0)
            {
                string fileName = "";
                int indexLastBackslash = e.Args[e.Args.Length - 1].LastIndexOf('\\');
                if (indexLastBackslash != -1)
                {
                    fileName = e.Args[e.Args.Length - 1].Substring(indexLastBackslash + 1);
                }

                UploadInfo uploadInfo = new UploadInfo
                {
                    PatternFileName = fileName
                };
                uploadInfo.FilesToUpload.Add(new System.IO.FileInfo(e.Args[e.Args.Length - 1]));
                var uploadToPatternShopDialog = new UploadToPatternShopDialog();
                uploadToPatternShopDialog.Init(uploadInfo, TranslationManager.Translation["UploadToPatternShopDialogTitle"].ToString());
                uploadToPatternShopDialog.ShowDialog();
            }
            else
            {
                var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
                var patternShop = DependencyInjectionFactory.GetInstance<IPatternShop>();
                // The stored password is Base64 of UTF-8 bytes, which is the form the login view
                // model writes, so it is decoded before the shop check.
                byte[] data = Convert.FromBase64String(interProcessData.GetUploadToPatternShopPassword());
                string decodedString = Encoding.UTF8.GetString(data);
                if (patternShop.CheckUserExists(interProcessData.GetUploadToPatternShopUsername(), decodedString))
                {
                    var uploadToPatternShopDialog = new UploadToPatternShopDialog();
                    uploadToPatternShopDialog.Init(new UploadInfo(), TranslationManager.Translation["UploadToPatternShopDialogTitle"].ToString());
                    uploadToPatternShopDialog.ShowDialog();
                }
                else
                {
                    var logInToUploadToPatternShopDialog = new LogInToUploadToPatternShopDialog();
                    logInToUploadToPatternShopDialog.ShowDialog();
                    // The upload dialog opens only if the login dialog ended with Ok.
                    if (logInToUploadToPatternShopDialog.ExitState == Components.UI.BasicControls.Enums.DialogExitState.Ok)
                    {
                        var uploadToPatternShopDialog = new UploadToPatternShopDialog();
                        uploadToPatternShopDialog.Init(new UploadInfo(), TranslationManager.Translation["UploadToPatternShopDialogTitle"].ToString());
                        uploadToPatternShopDialog.ShowDialog();
                    }
                }
            }

            // ShowDialog blocks, so this runs only after the last dialog has closed, and every
            // path ends the application here.
            Shutdown();
        }
    }
}
