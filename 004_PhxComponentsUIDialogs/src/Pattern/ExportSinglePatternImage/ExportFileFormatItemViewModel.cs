/*
 * Wraps one export file format as a list entry, pairing the enum value with a translated caption
 * that the list displays.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Native.Types;

namespace Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImage
{
    /// <summary>
    ///     ViewModel for one line in the ListBox
    /// </summary>
    public class ExportFileFormatItemViewModel : BindingBase
    {
        #region Constructors and Destructors

        public ExportFileFormatItemViewModel(ExportFileFormatCpp exportFileFormat)
        {
            Value = exportFileFormat;
            // The key is built from the enum name, so Jpeg looks up
            // "FabricView_ExportDialog_ExportFileFormat_Jpeg". Text is fixed here and does not
            // change afterwards.
            Text = Translation["FabricView_ExportDialog_ExportFileFormat_" + exportFileFormat.ToString()].ToString();
        }

        #endregion

        #region Public Properties

        public string Text { get; }

        public ExportFileFormatCpp Value { get; }

        #endregion
    }
}
