/*
 * Code-behind for a WPF user control whose view model is the
 * TableListSearchAndReplaceControlViewModel found in its DataContext. The constructor builds the
 * control from its markup and then subscribes to TranslationManager.LanguageChanged. Each later
 * language change is passed on to DataGridBase through TranslationChanged. Apart from that
 * handler, the class only exposes the typed view model to code in the same assembly.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business.Elasticsearch.Data.Searching;
using Phx.Components.Business.PatternSearch;
using Phx.Components.Data.Entities.Helper;
using Phx.Components.Data.PatternData.BaseTypes;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.SortAndFilter.Base;
using Phx.Components.UI.BasicControls.Controls.DataGrid.SortAndFilter.Categories;
using Phx.Components.UI.BasicControls.Extension;
using Phx.Components.UI.VmControls.Common.ElasticSearchViews.Common;
using Phx.Components.UI.VmControls.Common.ElasticSearchViews.MachineDesignView;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Structs;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Controls;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Blyss;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.DrawingAttribute;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.DrawingPositionOption;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Filter;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Group;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ItemMountingPosition;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAttribute;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ProcessingAttribute;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ShapeAttribute;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.TS;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.YarnAttribute;
using Phx.Components.ViewModelFactory.Common;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Models.Translations;
using Phx.Translation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table
{
    public partial class TableListSearchAndReplaceControl : UserControlBase
    {
        /// <summary>
        /// InitializeComponent runs first so that everything created from the markup exists before
        /// the language handler can be called.
        /// </summary>
        public TableListSearchAndReplaceControl()
        {
            InitializeComponent();
             // The handler is attached once per control instance, so each created control reacts
             // to each language change.
             TranslationManager.LanguageChanged += TranslationManagerOnLanguageChanged;
        }

        /// <summary>
        /// Sender and arguments are ignored; any language change, whichever language is chosen,
        /// leads to the same TranslationChanged call.
        /// </summary>
        private void TranslationManagerOnLanguageChanged(object sender, System.EventArgs e)
        {
             DataGridBase.TranslationChanged();
        }

        /// <summary>
        /// Uses as, so the result is null when DataContext is unset or holds another type, and
        /// callers must check before use; being internal, it is visible only inside this assembly.
        /// </summary>
        internal TableListSearchAndReplaceControlViewModel ViewModel => DataContext as TableListSearchAndReplaceControlViewModel;
    }
}
