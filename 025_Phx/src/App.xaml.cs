/*
 * Runs a one-shot tool that splits single patterns out of an archive passed on the command line.
 * Startup binds the UI dispatcher and language and loads the theme. Then
 * CheckFileExisting.CheckFile validates the archive and lists its patterns, and
 * SinglePatternSelectionDialog lets the user pick some. A folder browser picks the target, and
 * ExtractSinglePatternToZip writes one zip per pattern. A summary lists the zips that were
 * written, and the application shuts down at the end whichever path was taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Components.UI.Theme;
using Phx.Helper;
using Phx.Translation;
using Phx.View.SinglePatternSelection;
using static System.String;

namespace Phx
{
    /// <summary>
    ///     Logica di interazione per App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Runs once before any instance exists, so every UIElement created later inherits the
        /// override; int.MaxValue milliseconds keeps a tooltip open for as long as the pointer
        /// stays on the element.
        /// </summary>
        static App()
        {
            // set value for all elements derived from UIElement
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                typeof(UIElement),
                new FrameworkPropertyMetadata(int.MaxValue));
        }

        public App()
        {
            // Set in the instance constructor, so it is already in place when the startup handler
            // and the code it calls run.
            ApplicationSettings.ApplicationKind = ApplicationKind.ExtractFromSpf;
            // Tells the runtime to keep its JIT profile files in the per-user local storage
            // folder.
            ProfileOptimization.SetProfileRoot(ApplicationSettings.Directories.LocalUserStorageIndepended);
        }

#pragma warning disable MA0048 // File name must match type name.

        internal void OnApplicationStartup(
            object sender,
            StartupEventArgs e)
        {
            ActiproSoftware.Products.ActiproLicenseManager.RegisterLicense(
                "Example Licensee GmbH",
                "ACTIPRO-LICENSE-KEY-PLACEHOLDER");

            ApplicationSettings.UIDispatcher = Current.Dispatcher;
            TranslationManager.CurrentLanguage = ApplicationSettings.Registry.CurrentLanguage;

            //load theme
            var theme = SupportedThemes.DefaultKnittingTheme;
            // The theme id comes from shared inter-process data; Guid.Empty or an id not found in
            // SupportedThemes leaves the default knitting theme in place.
            var themeId = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetCurrentThemeId();
            if (themeId != Guid.Empty && SupportedThemes.Themes.Any(itm => itm.Id == themeId))
            {
                theme = SupportedThemes.Themes.First(itm => itm.Id == themeId);
            }

            ThemeLoader.LoadTheme(theme);

            // Only the first argument is used, as the archive path; any further arguments are
            // ignored.
            if (e.Args.Length != 0)
            {
                // CheckFile already shows its own message on failure, so a false result simply
                // falls through to Shutdown.
                if(CheckFileExisting.CheckFile(e.Args[0], out var singlePatternInfos)) 
                {
                    //function to check which machine program is available
                    bool IsSintralAvailableFunction(SinglePatternInfo itm)
                    {
                        // The dialog receives this as its availability test, and it reports a
                        // pattern as available exactly when that pattern is currently checked.
                        return itm.IsChecked;
                    }

                    //execute dialog viewmodel and view and wait for result
                    var singlePatternDialog = new SinglePatternSelectionDialog();
                    singlePatternDialog.Init(
                        singlePatternInfos,
                        TranslationManager.Translation["CreateMultipleSintralJacuqardSetupFilesDialogTitle"]
                            .ToString(),
                        IsSintralAvailableFunction);
                    singlePatternDialog.ShowDialog();
                    var selectedSinglePatterns = singlePatternDialog.SelectedSinglePatterns;
                    var zipWithSinFiles = new ExtractSinglePatternToZip();

                    // Cancelling either this dialog or the folder browser skips extraction
                    // entirely and goes straight to Shutdown.
                    if (singlePatternDialog.ExitState == DialogExitState.Ok)
                    {
                        var dialog = DependencyInjectionFactory.GetInstance<IFolderBrowserDialog>();
                        if (dialog.ShowDialog(IntPtr.Zero) == DialogExitState.Ok)
                        {
                            var createdFiles = new List<string>();
                            foreach (var singlePatternInfo in selectedSinglePatterns)
                            {
                                // Only zips that ExtractToZip reports as written are collected, so
                                // a declined overwrite or a failed add leaves that pattern out of
                                // the summary.
                                if (zipWithSinFiles.ExtractToZip(
                                        e.Args[0],
                                        singlePatternInfo.SinglePatternName,
                                        dialog.SelectedFolder,
                                        singlePatternInfo.SintralName,
                                        out var createdFilePath))
                                {
                                    createdFiles.Add(createdFilePath);
                                }
                                
                            }

                            var caption = TranslationManager.Translation["MainWindow_MsgBox_ExtractedFilesTitle"]
                                .ToString();

                            // When no zip was written, no summary is shown at all.
                            if (createdFiles.Count > 0)
                            {
                                var msgString = new StringBuilder();
                                msgString.AppendLine(TranslationManager.Translation["MainWindow_MsgBox_ExtractedFiles"]
                                    .ToString());
                                // Each path starts on its own line after the header, for example a
                                // header line followed by "- C:\Out\K1.Shirt.zip".
                                createdFiles.ForEach(file =>
                                {
                                    msgString.AppendLine();
                                    msgString.Append("- " + file);
                                });
                                PhxMessageBox.Show(
                                    msgString.ToString(),
                                    caption,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information,
                                    false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Started without arguments, the tool has nothing to process, so it only tells the
                // user that a file name is required.
                PhxMessageBox.Show(TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_StartPossibleWithFileNames"].ToString());
            }
            // Reached on every path, so the process always ends after this single run.
            Shutdown();
        }
    }
}
