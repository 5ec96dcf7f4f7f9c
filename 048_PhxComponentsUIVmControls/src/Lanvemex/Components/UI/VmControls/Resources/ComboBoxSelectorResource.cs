/*
 * Exposes named WPF resources, mostly ComboBoxDataTemplateSelector instances plus two
 * DataTemplates, that are defined in one XAML resource dictionary, so code and bindings can reach
 * them as static properties. Every property getter calls the same generic helper without an
 * argument, so the compiler fills in the calling property's name and that name becomes the
 * dictionary key. The lookup itself goes through a single shared ResourceDictionaryWrapper field
 * that holds the dictionary's component URI. Because the key comes from the member name, each
 * property name and its XAML x:Key must stay identical.
 */
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.UI.VmControls.Resources
{
    /// <summary>
    /// A plain class with only static members, so callers use it as a lookup table and never create
    /// an instance of it.
    /// </summary>
    public class ComboBoxSelectorResource
    {
        /// <summary>
        /// The one wrapper that every property below reads from; as a static readonly field it is
        /// created once, when the class is first used, and is never replaced. The string is a
        /// component-relative resource URI, so moving or renaming the XAML file means updating this
        /// path.
        /// </summary>
        private static readonly ResourceDictionaryWrapper<ComboBoxSelectorResource> ResourceDictionaryWrapper = new("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/ComboBoxSelectorResourceDictionary.xaml");

        /// <summary>
        /// The getter passes no key, so CallerMemberName supplies
        /// "ClampComboBoxDataTemplateSelector", and that is the key looked up in the dictionary.
        /// Renaming this property changes the key as well, which the XAML entry would then no
        /// longer match.
        /// </summary>
        public static ComboBoxDataTemplateSelector ClampComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// Every selector property follows the same pattern; this class keeps no copy, so each read
        /// asks the wrapper again for the entry stored under the property's own name.
        /// </summary>
        public static ComboBoxDataTemplateSelector ClampRowComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector CycleBehaviorComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector CycleCounterComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// The type argument only decides the cast applied to whatever the wrapper returns for the
        /// key "DesignRegionTemplateSelector"; it plays no part in choosing the entry.
        /// </summary>
        public static ComboBoxDataTemplateSelector DesignRegionTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DirectionTypeTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// ComboBox 的渲染内容为 DirectionTypeIcon
        /// 在 ComboBox 的下拉框中使用 <see cref="DirectionTypeTemplateSelector"/>
        /// 在选中时作为 ComboBox.SelectionBoxItemTemplate 使用
        /// </summary>
        public static ComboBoxDataTemplateSelector DirectionTypeIconTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// Properties may be added or reordered freely, because lookup depends only on the member
        /// name, never on position in the class or in the XAML.
        /// </summary>
        public static ComboBoxDataTemplateSelector TableFormPieceItemTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector SelectableYarnCarrierTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();
        public static ComboBoxDataTemplateSelector SelectableYarnCarrierStandaloneTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// 可选择的 YarnCarrierUnit 的 DataTemplateSelector
        /// </summary>
        public static ComboBoxDataTemplateSelector SelectableYcuTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

		/// <summary>
		/// The key here is "ShapeSideAnchorTemplateSelector".
		/// </summary>
		public static ComboBoxDataTemplateSelector ShapeSideAnchorTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector KnittingRangeEndTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();
        public static ComboBoxDataTemplateSelector KnittingTechnologyComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector MeasurementTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector MirrorKindComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector PowerTensionSettingsComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeLineFunctionTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeMarkLinePosComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeMarkAlignmentComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeNarrowingLookWrapperTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DataGridShapeNarrowingLookWrapperTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();
        /// <summary>
        /// Here the helper is called with T set to DataTemplate instead of a selector. The XAML
        /// entry named "StitchLengthWithInheritanceDataGridDataTemplate" must therefore be a
        /// DataTemplate, or the cast in GetFromDictionary throws InvalidCastException.
        /// </summary>
        public static DataTemplate StitchLengthWithInheritanceDataGridDataTemplate => GetFromDictionary<DataTemplate>();
        /// <summary>
        /// The key is "StitchLengthListBoxPopupDataTemplate", and that entry must also be a
        /// DataTemplate.
        /// </summary>
        public static DataTemplate StitchLengthListBoxPopupDataTemplate => GetFromDictionary<DataTemplate>();

        public static ComboBoxDataTemplateSelector SintralExecutionDefinitionTypeTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector SintralInstructionPositionTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector StitchDensityTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector StitchDensitySmallTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector StitchLengthWrapperTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector TakeDownAuxiliaryComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeOverlapWidthWideningTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector TakeDownAuxiliaryOpenInstructionComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector TakeDownMainComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector TakeDownMainWmnTypeComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector TakeDownMainBeltActionComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector YarnMeasureWheelComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector YarnQualityUnitTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector YarnTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ColorTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// Separate properties such as this one and the Mini and Wrapper variants each read their
        /// own entry by name, so near-identical names still map to distinct keys.
        /// </summary>
        public static ComboBoxDataTemplateSelector StitchLengthTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();
        public static ComboBoxDataTemplateSelector StitchLengthMiniTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();


        /// <summary>
        /// The key is "JacquardPictureSideTemplateSelector".
        /// </summary>
        public static ComboBoxDataTemplateSelector JacquardPictureSideTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// 花样矩阵中的系统队列
        /// </summary>
        public static ComboBoxDataTemplateSelector JacquardSystemSeqeunceTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector JacquardStitchLengthUsageTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeWideningOverlapWidthTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeNarrowingLookTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector ShapeOverlapWidthNarrowingTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DataGridShapeOverlapWidthNarrowingTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DataGridPresserFootTypeTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DataGridYarnCarrierTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector DataGridYarnFeedingTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// The key is "OperationModeSfoComboBoxDataTemplateSelector"; the spelling and casing of
        /// the property must match the XAML key exactly.
        /// </summary>
        public static ComboBoxDataTemplateSelector OperationModeSfoComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        public static ComboBoxDataTemplateSelector WorkingModeYarnLengthComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// The setup editor's key/text entries (measuring wheel carrier and YCU, fournisseur model).
        /// </summary>
        public static ComboBoxDataTemplateSelector YarnMeasurementWheelYCUComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// The setup editor's yarn carrier names (yarn carrier engaging widths).
        /// </summary>
        public static ComboBoxDataTemplateSelector YarnCarrierYCUComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// 供应商组与供应商类型的组关系中供应商组类型的选择器
        /// </summary>
        public static ComboBoxDataTemplateSelector FournisseurGroupGroupRelationComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// 供应商组与供应商类型的组关系中供应商类型的选择器
        /// </summary>
        public static ComboBoxDataTemplateSelector FournisseurTypeGroupRelationComboBoxDataTemplateSelector => GetFromDictionary<ComboBoxDataTemplateSelector>();

        /// <summary>
        /// Receives the key from CallerMemberName when a property getter calls it without an
        /// argument; for example, a call from YarnTemplateSelector arrives with key
        /// "YarnTemplateSelector". An explicit argument would replace that name. The empty-string
        /// default is only a placeholder that applies when no caller name is available.
        /// </summary>
        private static T GetFromDictionary<T>([System.Runtime.CompilerServices.CallerMemberName] string key = "")
        {
            // The explicit cast throws InvalidCastException when the stored object is not of type
            // T. When the wrapper returns null, the cast yields null for these reference types, so
            // the property returns null.
            return (T)ResourceDictionaryWrapper.GetValue(key);
        }
    }
}
