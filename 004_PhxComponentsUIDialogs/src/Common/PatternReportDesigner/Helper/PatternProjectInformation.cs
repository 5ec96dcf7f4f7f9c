/*
 * Holds project-level values for a report header, such as computer, path, editor, system, machine
 * type, gauge and presser foot. Each value has a sibling *String property that reads its
 * translated caption from TranslationManager on every access. All values are plain settable
 * properties filled in by the caller.
 */
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    public class PatternProjectInformation
    {
        #region general information
        /// <summary>
        /// PatternProjectName is the only value here without a caption property.
        /// </summary>
        public string PatternProjectName { get; set; }

        public string ComputerName { get; set; }
        public string ComputerNameString => TranslationManager.Translation["PatternReport_Computer_Label"].ToString();
        public string PathName { get; set; }
        public string PathNameString => TranslationManager.Translation["PatternReport_PathName_Label"].ToString();
        public string LastEditor { get; set; }
        public string LastEditorString => TranslationManager.Translation["PatternReport_LastEditor_Label"].ToString();
        public string PatternSystem { get; set; }
        public string PatternSystemString => TranslationManager.Translation["PatternReport_DesignSystem_Label"].ToString();
        public string Version { get; set; }
        public string VersionString => TranslationManager.Translation["PatternReport_Version_Label"].ToString();
        public string MachineType { get; set; }
        public string MachineTypeString => TranslationManager.Translation["PatternReport_MachineType_Label"].ToString();
        public string Gauge { get; set; }
        public string GaugeString => TranslationManager.Translation["PatternReport_Gauge_Label"].ToString();
        /// <summary>
        /// An int, so it defaults to 0 when never set, unlike the string values, which default to
        /// null.
        /// </summary>
        public int CouplingWidth { get; set; }
        public string CouplingWidthString => TranslationManager.Translation["PatternReport_CouplingWidth_Label"].ToString();
        public string Comment { get; set; }
        public string CommentString => TranslationManager.Translation["PatternReport_Comment_Label"].ToString();
        public string SystemModifications { get; set; }
        public string SystemModificationsString => TranslationManager.Translation["SystemModifications_ConfigMCSystem"].ToString();
        /// <summary>
        /// No initializer, so this stays null until a caller assigns it.
        /// </summary>
        public PresserFootInformation PresserFoot { get; set; }
        public string PresserFootString => TranslationManager.Translation["MachineConfiguration_Expander_PresserFoot"]
            .ToString();
        #endregion
    }
}
