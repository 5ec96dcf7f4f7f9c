/*
 * Drives the upload dialog in one of two modes. Create mode makes a new shop product from a set of
 * files; otherwise the download files of an existing product, named by the user, are updated. File
 * selection fills UploadInfo.FilesToUpload or FilesToUpdate depending on the mode. The filter
 * criteria dialog feeds the chosen categories back through RefreshSelectedFilterCriteria. OnOk
 * calls IPatternShop for the active mode, and Ok stays enabled only while that mode's required
 * inputs are present.
 */
using System.IO;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Helper;
using Visibility = System.Windows.Visibility;
using Phx.Components.UI.Dialogs.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Phx.View.FilterCriteria;
using Phx.View.UploadToPatternShop;

namespace Phx.ViewModel.UploadToPatternShop
{
    public class UploadToPatternShopDialogViewModel : DialogViewModelBase
    {
        #region Members

        /// <summary>
        /// Starts as an empty array so the ToList call in OnOk works before any filter has been
        /// applied.
        /// </summary>
        private IReadOnlyCollection<FilterCriteriaCategory> selectedFilterCriteriaCategories = Array.Empty<FilterCriteriaCategory>();
        private string output = string.Empty;

        #endregion

        #region Properties

        public string Title { get; }

        public UploadInfo UploadInfo { get; }

        /// <summary>
        /// Create mode is the default. OnOk, OnOkCommandCanExecute and file selection branch on
        /// this flag alone, so update mode means this flag is false.
        /// </summary>
        public bool IsCreateProductTabSelected { get; set; } = true;

        /// <summary>
        /// Loaded once from the shop's property groups and passed by reference to every filter
        /// dialog opened from here.
        /// </summary>
        public List<FilterCriteriaCategory> FilterCriteriaCategories { get; }

        public IReadOnlyCollection<FilterCriteriaCategory> SelectedFilterCriteriaCategories
        {
            get => this.selectedFilterCriteriaCategories;
            set
            {
                // Equals is reference equality for these collections, so only a new instance is
                // stored and announced; RefreshSelectedFilterCriteria always supplies one.
                if (Equals(value, this.SelectedFilterCriteriaCategories))
                {
                    return;
                }

                this.selectedFilterCriteriaCategories = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionRibbonCommand FileSelectionCommand { get; }

        public ActionRibbonCommand<FileInfo> DeleteFileFromSelection { get; }

        public ActionRibbonCommand OpenFilterCriteriaDialogCommand { get; }

        public ActionRibbonCommand LogOutCommand { get; }

        public string Username { get; }

        public string ProductName { get; set; }

        public bool IsUpdateProductTabSelected { get; set; }

        public string Output
        {
            get => this.output;
            set
            {
                if (this.Output != value)
                {
                    this.output = value;
                }
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Ctors and Dtor

        public UploadToPatternShopDialogViewModel(UploadInfo uploadInfo, string title)
        {
            this.UploadInfo = uploadInfo;
            
            this.Title = title;
            
            this.FileSelectionCommand = new ActionRibbonCommand(this.OnFileSelectionCommandExecute)
            {
                LabelTranslationKey = "UploadToPatternShop_Label_FileSelecion"
            };
            
            this.DeleteFileFromSelection = new ActionRibbonCommand<FileInfo>(this.OnDeleteFileFromSelectionExecute);

            this.OpenFilterCriteriaDialogCommand = new ActionRibbonCommand(this.OnOpenFilterCriteriaDialogCommandExecute);

            this.LogOutCommand = new ActionRibbonCommand(this.OnLogOutCommandExecute);

            this.FilterCriteriaCategories = DependencyInjectionFactory.GetInstance<IPatternShop>().GetPropertyGroup();

            this.Username = this.InterProcessData.GetUploadToPatternShopUsername();
        }

        #endregion

        #region Protected Methods

        protected override bool OnOk()
        {
            // The wait cursor is reset to the arrow on both exits, including the early return for
            // an incompatible shop version.
            Mouse.OverrideCursor = Cursors.Wait;
            if (this.IsCreateProductTabSelected)
            {
                // The main pattern file is the first file whose name contains one of these
                // extensions anywhere, not only at the end. "shirt.spfkw" already matches on
                // ".spf".
                var mainFile = this.UploadInfo.FilesToUpload.FirstOrDefault(x =>
                                                                               x.Name.Contains(".spf") ||
                                                                               x.Name.Contains(".sdpf") ||
                                                                               x.Name.Contains(".spfkw") ||
                                                                               x.Name.Contains(".mdv"));
                if (mainFile != null)
                {
                    // A name taken from the command line is kept; otherwise the main file's name
                    // is used.
                    if (string.IsNullOrEmpty(this.UploadInfo.PatternFileName))
                    {
                        this.UploadInfo.PatternFileName = mainFile.Name;
                    }

                    CheckFileExisting.CheckFile(mainFile.FullName, out _);

                    // Line breaks are turned back into <br> for the shop, which reverses the
                    // conversion done on file selection.
                    this.UploadInfo.SinglePatternToUploadDescription = this.UploadInfo.SinglePatternToUploadDescription.Replace(Environment.NewLine, "<br>");
                    var patternShop = DependencyInjectionFactory.GetInstance<IPatternShop>();

                    var patternShopVersion = patternShop.GetPatternShopVersion();
                    // The upload is refused with a message when the reported shop version does not
                    // start with "6".
                    if (!patternShopVersion.StartsWith("6"))
                    {
                        PhxMessageBox.Show(this.Translation["PatternShop_Label_VersionIncompatible"].ToString());
                        Mouse.OverrideCursor = Cursors.Arrow;
                        return false;
                    }

                    // The technical name is the pattern file name without its extension, so
                    // "shirt.spf" becomes "shirt". It names the entry and appears in the success
                    // message.
                    string technicalName = Path.GetFileNameWithoutExtension(this.UploadInfo.PatternFileName);

                    // All selected files, not only the main one, are sent together with the chosen
                    // filter categories. The outcome is reported only through a message box.
                    if (patternShop.CreateNewEntry(technicalName, this.UploadInfo.SinglePatternToUploadDescription, this.UploadInfo.Price,
                                                   this.UploadInfo.FilesToUpload.ToList(), this.SelectedFilterCriteriaCategories.ToList()))
                    {
                        PhxMessageBox.Show(string.Format(this.Translation["PatternShop_Label_UploadSuccess"].ToString(), technicalName));
                    }
                    else
                    {
                        PhxMessageBox.Show(this.Translation["PatternShop_Label_UploadNotSuccess"].ToString());
                    }
                }
                else
                {
                    PhxMessageBox.Show(this.Translation["PatternShop_Label_UploadNotSuccess_NoSpf"].ToString());
                }
            }
            else
            {
                // In update mode a token is requested first. The product list is then fetched with
                // a GET on the product endpoint, using the PatternShop.BaseUri app setting or a
                // built-in address when that setting is missing, and the response is passed to the
                // update call.
                var patternShop = DependencyInjectionFactory.GetInstance<IPatternShop>();
                patternShop.GetToken();
                string mediaId = patternShop.GetMediaFolderId();
                string query = patternShop.RunQuery((System.Configuration.ConfigurationManager.AppSettings["PatternShop.BaseUri"] ?? "https://shopware6.patternshop.example/api") + "/product", 
                                                    null, 
                                                    "GET", 
                                                    "");
                // The result text is appended to Output, so the results of repeated runs
                // accumulate.
                this.Output += patternShop.UpdateProductDownloadFile(this.UploadInfo.FilesToUpdate.ToArray(), this.ProductName, this.UploadInfo.SinglePatternToUpdateDescription, query);
            }

            Mouse.OverrideCursor = Cursors.Arrow;
            // false is returned on every path, including after a successful upload.
            return false;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            // Create mode needs a non-empty description and at least one file. Update mode needs
            // at least one file and a product name that is not null; an empty name is accepted.
            if (this.IsCreateProductTabSelected)
            {
                if (!string.IsNullOrEmpty(this.UploadInfo.SinglePatternToUploadDescription)
                    && this.UploadInfo.FilesToUpload.Any())
                {
                    return true;
                }

                return false;
            }

            return this.UploadInfo.FilesToUpdate.Any() && this.ProductName != null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Both modes show the same multi-select dialog. Cancelling leaves the lists unchanged, and
        /// picked files are appended, so repeated picks build up the selection.
        /// </summary>
        private void OnFileSelectionCommandExecute()
        {
            if (this.IsCreateProductTabSelected)
            {
                var dialog = new CommonOpenFileDialog
                {
                    EnsureFileExists = true,
                    EnsurePathExists = true,
                    EnsureValidNames = true,
                    Multiselect = true
                };

                if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                var selectedFiles = dialog.FileNames.Select(f => new FileInfo(f)).ToArray();

                foreach (var file in selectedFiles)
                {
                    this.UploadInfo.FilesToUpload.Add(file);
                }

                // Only files picked in this round are searched for a main file. CheckFile's
                // description of it is appended on a new line, with <br> shown as line breaks.
                var mainFile = selectedFiles.FirstOrDefault(e => e.Name.Contains(".spf") || 
                                                                 e.Name.Contains(".sdpf") || 
                                                                 e.Name.Contains(".spfkw") ||
                                                                 e.Name.Contains(".mdv"));
                if (mainFile != null)
                {
                    CheckFileExisting.CheckFile(mainFile.FullName, out string filesDescription);
                    this.UploadInfo.SinglePatternToUploadDescription = this.UploadInfo.SinglePatternToUploadDescription 
                                                                       + Environment.NewLine 
                                                                       + filesDescription.Replace("<br>", Environment.NewLine);
                }
            }
            else
            {
                var dialog = new CommonOpenFileDialog
                {
                    EnsureFileExists = true,
                    EnsurePathExists = true,
                    EnsureValidNames = true,
                    Multiselect = true
                };

                if (dialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
                {
                    return;
                }

                var selectedFiles = dialog.FileNames.Select(f => new FileInfo(f)).ToArray();

                foreach (var file in selectedFiles)
                {
                    this.UploadInfo.FilesToUpdate.Add(file);
                }
            }
        }

        /// <summary>
        /// Removes the file from both lists, so one command serves both modes.
        /// </summary>
        private void OnDeleteFileFromSelectionExecute(FileInfo fileInfo)
        {
            this.UploadInfo.FilesToUpload.Remove(fileInfo);
            this.UploadInfo.FilesToUpdate.Remove(fileInfo);
        }

        /// <summary>
        /// The window is modeless and receives this view model, so each Apply there updates
        /// SelectedFilterCriteriaCategories while this dialog stays open.
        /// </summary>
        private void OnOpenFilterCriteriaDialogCommandExecute()
        {
            var filterCriteriaDialog = new FilterCriteriaDialog();
            filterCriteriaDialog.Init(this.FilterCriteriaCategories, this);

            filterCriteriaDialog.DoNonModal(Application.Current.MainWindow, true);
        }

        /// <summary>
        /// Stored credentials are cleared first; then this dialog is closed and the login dialog is
        /// shown modally.
        /// </summary>
        private void OnLogOutCommandExecute()
        {
            this.InterProcessData.SetUploadToPatternShopUsername(string.Empty);
            this.InterProcessData.SetUploadToPatternShopPassword(string.Empty);
            this.FireDialogClose(true);

            var loginToPatternShopDialog = new LogInToUploadToPatternShopDialog();
            loginToPatternShopDialog.ShowDialog();
        }

        public void RefreshSelectedFilterCriteria(List<FilterCriteriaCategory> selectedFilterCriteriaCategoryList)
        {
            // ToList creates a new instance, so the setter's reference check passes and a change
            // is raised even when the caller passes the same list again.
            this.SelectedFilterCriteriaCategories = selectedFilterCriteriaCategoryList.ToList();
        }
        #endregion
    }
}
