/*
 * Backs the properties pane of a pattern project: the thumbnail, the company logo, the
 * modification history, the fabric type label and hotkeys on customer fields. The thumbnail shown
 * is the metadata's PatternThumbnailData when that is set, and otherwise the 128x168 design
 * thumbnail of the first single pattern. To keep it current, the class follows the collection's
 * change event and moves its DesignThumbnail.Changed subscription to whichever pattern is first.
 * The browse commands load a chosen image file, turn it into bytes and store them on the
 * collection metadata, showing an error message box for unsupported formats.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.UI.VmControls.Common.ThumbnailView;

namespace Phx.Components.UI.VmControls.Pattern.PatternProperties
{
    [HelpTopic( HelpTopicId.PropertiesPattern )]
    public class PatternPropertiesViewModel : UI.BasicControls.BaseClasses.ViewModelBase, IHotkeyInformationPaneViewModel
    {
        public PatternPropertiesViewModel( IPatternProjectDataViewModel patternProjectDataViewModel )
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            ThumbnailBrowseCommand = new ActionCommand( OnThumbnailBrowse );
            ThumbnailRefreshCommand = new ActionCommand( OnThumbnailRefresh );

            // The collection may be null; in that case the subscriptions and the history copy are
            // skipped.
            PatternCollectionViewModel = PatternProjectDataViewModel.PatternCollectionViewModel;

            if ( PatternCollectionViewModel != null )
            {
                PatternCollectionViewModel.SinglePatternCollectionChanged += PatternCollectionViewModelOnSinglePatternCollectionChanged;

                // Only the first pattern's thumbnail changes are followed. The field records that
                // pattern so the subscription can be moved later.
                firstSinglePatternViewModel = PatternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault();
                if ( firstSinglePatternViewModel != null )
                {
                    firstSinglePatternViewModel.DesignThumbnail.Changed += DesignThumbnailOnChanged;
                }
            }

            // First access creates the lazy thumbnail view model. It must come after the commands
            // and firstSinglePatternViewModel are set, because the initializer hands over both
            // commands and GetCurrentThumbnailData falls back to that pattern.
            ThumbnailViewModel.ThumbnailData = GetCurrentThumbnailData();

            // Initialize history
            if ( PatternCollectionViewModel != null )
            {
                // Copies the entries present at this point; this class adds nothing to the history
                // afterwards.
                ModificationHistoryControlViewModel.History.AddRange( PatternCollectionMetaDataViewModel.ModificationHistory );
            }

            CompanyLogoBrowseCommand = new ActionCommand( OnCompanyLogoBrowseExecute );
            CompanyLogoClearCommand = new ActionCommand( OnCompanyLogoClearExecute );
        }

        /// <summary>
        /// Resolved through the collection on each read, so it follows the collection's current
        /// metadata object.
        /// </summary>
        public IPatternCollectionMetaDataViewModel PatternCollectionMetaDataViewModel => PatternCollectionViewModel.PatternCollectionMetaDataViewModel;

        public ActionCommand CompanyLogoBrowseCommand { get; }

        public ActionCommand CompanyLogoClearCommand { get; }

        public string FabricTypeName
        {
            get
            {
                // Kw projects get the FabricTypeKw text; every other project kind gets the
                // fully-fashion text.
                if ( PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw )
                {
                    return Translation["FabricTypeKw"].ToString();
                }
                return Translation["FabricTypeFullyFashion"].ToString();
            }
        }

        public ModificationHistoryControlViewModel ModificationHistoryControlViewModel { get; } = new();

        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public ActionCommand ThumbnailBrowseCommand { get; }

        public ActionCommand ThumbnailRefreshCommand { get; }

        /// <summary>
        /// Created on first read and then cached in thumbnailViewModel.
        /// </summary>
        public ThumbnailViewModel ThumbnailViewModel => thumbnailViewModel ??= new ThumbnailViewModel{
            ThumbnailData = GetCurrentThumbnailData(),
            ThumbnailRefreshCommand = ThumbnailRefreshCommand,
            ThumbnailBrowseCommand = ThumbnailBrowseCommand
        };

        public override bool HandleHotKey( KeyEventArgs e )
        {
            // Both customer-field actions act on the first field that has the mouse over it, and
            // report the key as handled. When no field is hovered, or for any other action, the
            // base class decides.
            var action = HotkeyConfiguration.GetHotKeyAction( this, e );
            switch ( action )
            {
                case HotkeyActions.DeleteCustomerFieldContent:
                {
                    var firstCustomerFieldItem = PatternCollectionMetaDataViewModel.CustomerFields.FirstOrDefault( x => x.IsMouseOver );

                    if ( firstCustomerFieldItem != null )
                    {
                        PatternCollectionMetaDataViewModel.DeleteItemCommand.Execute( firstCustomerFieldItem );
                        return true;
                    }
                    break;
                }
                case HotkeyActions.EditCustomerFieldContent:
                {
                    var firstCustomerFieldItem = PatternCollectionMetaDataViewModel.CustomerFields.FirstOrDefault( x => x.IsMouseOver );
                    if ( firstCustomerFieldItem != null )
                    {
                        PatternCollectionMetaDataViewModel.RenameItemCommand.Execute( firstCustomerFieldItem );
                        return true;
                    }
                    break;
                }
            }
            return base.HandleHotKey( e );
        }

        public void ChangeLanguage()
        {
            // Raises change notifications for the translated fabric label and for Translation, so
            // bound texts are re-read in the new language.
            OnPropertyChanged( () => FabricTypeName );
            OnPropertyChanged( () => Translation );
        }

        public void Update() { }

        private void OnThumbnailBrowse()
        {
            var dialog = new CommonOpenFileDialog();
            // Both browse commands offer the same picture filter, with a label taken from the
            // translation.
            dialog.Filters.Add( new CommonFileDialogFilter( Translation[ "Properties_Pictures" ].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif" ) );

            if ( dialog.ShowDialog() == CommonFileDialogResult.Ok )
            {
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // Absolute is used because the dialog returns a full path. A format WPF cannot
                    // decode raises NotSupportedException, which is caught below.
                    bitmap.UriSource = new Uri( dialog.FileName, UriKind.Absolute );
                    bitmap.CreateOptions = BitmapCreateOptions.None;
                    bitmap.CacheOption = BitmapCacheOption.Default;
                    bitmap.EndInit();

                    // Marks the thumbnail as user-defined before storing its bytes, then re-reads
                    // the thumbnail so the view shows the new picture.
                    PatternCollectionMetaDataViewModel.PatternCollectionMetaData.Thumbnail.IsUserDefined = true;
                    PatternCollectionMetaDataViewModel.PatternCollectionMetaData.Thumbnail.ThumbnailData = bitmap.ToByteArray();

                    ThumbnailViewModel.ThumbnailData = GetCurrentThumbnailData();
                }
                catch ( NotSupportedException )
                {
                    EventAggregator.Publish( new MessageBoxMessage{
                        Title = Translation[ "NotSupportedImageFormatImageImportMessage" ].ToString(),
                        Text = Translation[ "ImageImport_MessageBoxText_NotSupportedImageFormat" ].ToString(),
                        Image = MessageBoxMessageImage.Error
                    }, false );
                }
            }
        }

        private void OnThumbnailRefresh()
        {
            // Clears the user-defined flag and the stored bytes, then recomputes what to show
            // through GetCurrentThumbnailData.
            PatternCollectionMetaDataViewModel.PatternCollectionMetaData.Thumbnail.IsUserDefined = false;
            PatternCollectionMetaDataViewModel.PatternCollectionMetaData.Thumbnail.ThumbnailData = null;
            ThumbnailViewModel.ThumbnailData = GetCurrentThumbnailData();
        }

        private byte[] GetCurrentThumbnailData()
        {
            // Checks the metadata thumbnail bytes first, then the first pattern's design
            // thumbnail. Returns null when there is neither.
            if ( PatternCollectionViewModel != null && PatternCollectionMetaDataViewModel.PatternThumbnailData != null )
            {
                return PatternCollectionMetaDataViewModel.PatternThumbnailData;
            }
            if ( firstSinglePatternViewModel != null )
            {
                return firstSinglePatternViewModel.DesignThumbnail.ThumbnailStream128X168;
            }
            return null;
        }

        private void PatternCollectionViewModelOnSinglePatternCollectionChanged( object sender, EventArgs<SinglePatternsChangeType, ISinglePatternData> e )
        {
            // Unsubscribes from the old first pattern before picking the new one, so at most one
            // DesignThumbnail handler stays attached. An empty collection leaves the field null.
            if ( firstSinglePatternViewModel != null )
            {
                firstSinglePatternViewModel.DesignThumbnail.Changed -= DesignThumbnailOnChanged;
            }
            firstSinglePatternViewModel = PatternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault();
            if ( firstSinglePatternViewModel != null )
            {
                firstSinglePatternViewModel.DesignThumbnail.Changed += DesignThumbnailOnChanged;
            }
            thumbnailViewModel.ThumbnailData = GetCurrentThumbnailData();
        }

        /// <summary>
        /// Any change to the followed design thumbnail recomputes the shown data, which keeps a
        /// metadata thumbnail in front when one is set.
        /// </summary>
        private void DesignThumbnailOnChanged( object sender, EventArgs<ThumbnailProperties> e )
        {
            thumbnailViewModel.ThumbnailData = GetCurrentThumbnailData();
        }

        private void OnCompanyLogoClearExecute()
        {
            PatternCollectionMetaDataViewModel.ImageCompanyLogoAsData = null;
        }

        /// <summary>
        /// Loads the picture the same way as the thumbnail browse, but writes the bytes only to
        /// ImageCompanyLogoAsData and leaves the thumbnail untouched.
        /// </summary>
        private void OnCompanyLogoBrowseExecute()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.Filters.Add( new CommonFileDialogFilter( Translation[ "Properties_Pictures" ].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif" ) );

            if ( dialog.ShowDialog() == CommonFileDialogResult.Ok )
            {
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri( dialog.FileName, UriKind.Absolute );
                    bitmap.CreateOptions = BitmapCreateOptions.None;
                    bitmap.CacheOption = BitmapCacheOption.Default;
                    bitmap.EndInit();

                    PatternCollectionMetaDataViewModel.ImageCompanyLogoAsData = bitmap.ToByteArray();
                }
                catch ( NotSupportedException )
                {
                    EventAggregator.Publish( new MessageBoxMessage{
                        Title = Translation[ "NotSupportedImageFormatImageImportMessage" ].ToString(),
                        Text = Translation[ "ImageImport_MessageBoxText_NotSupportedImageFormat" ].ToString(),
                        Image = MessageBoxMessageImage.Error
                    }, false );
                }
            }
        }

        private ThumbnailViewModel thumbnailViewModel;

        /// <summary>
        /// The single pattern whose DesignThumbnail.Changed is currently subscribed, or null when
        /// there is none.
        /// </summary>
        private ISinglePatternDataViewModel firstSinglePatternViewModel;
    }
}
