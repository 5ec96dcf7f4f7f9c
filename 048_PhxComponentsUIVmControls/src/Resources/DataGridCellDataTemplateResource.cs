/*
 * Exposes named WPF resources from one XAML resource dictionary as strongly typed static
 * properties, so code-behind and view-model code can reach a cell template or template selector
 * without string keys. A single static wrapper is built from a pack URI in the static constructor
 * and is shared by every property. Each property getter calls the generic helper at the end of the
 * class, which uses the calling property's own name as the dictionary key and casts the stored
 * entry to the property's type. The property name and the x:Key in the XAML file must therefore
 * match exactly.
 */
namespace Phx.Components.UI.VmControls.Resources
{
	/// <summary>
	/// Holds no instance state; every member is static, so the class acts only as a typed catalogue
	/// over the dictionary entries.
	/// </summary>
	public class DataGridCellDataTemplateResource
	{
		/// <summary>
		/// The one shared lookup object behind every property; it is assigned once in the static
		/// constructor and only read afterwards.
		/// </summary>
		private static readonly Phx.Components.UI.BasicControls.Helpers.ResourceDictionaryWrapper<DataGridCellDataTemplateResource> ResourceDictionaryWrapper;

		/// <summary>
		/// The runtime runs a static constructor before the first access to any static member, so
		/// the wrapper is assigned before any getter can call the helper with it.
		/// </summary>
		static DataGridCellDataTemplateResource()
		{
			// Uses the WPF pack-URI form "/AssemblyName;component/relative/path.xaml", which
			// locates the dictionary as a compiled resource of that assembly; moving or renaming
			// the XAML file, or changing its build action, means this path must change too.
			ResourceDictionaryWrapper = new Phx.Components.UI.BasicControls.Helpers.ResourceDictionaryWrapper<DataGridCellDataTemplateResource>("/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/DataGridCellDataTemplateResourceDictionary.xaml");
		}

		/// <summary>
		/// Every getter in this class follows one pattern: CallerMemberName fills the key with the
		/// property name, so reading TwistedThreadDataTemplate looks up the entry keyed
		/// "TwistedThreadDataTemplate". Renaming the property silently changes the key it asks for.
		/// </summary>
		public static System.Windows.DataTemplate TwistedThreadDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Like every getter here, this has no local cache; each read goes back through the
		/// wrapper's GetValue.
		/// </summary>
		public static System.Windows.DataTemplate CurveParameterPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate ColorSelectionDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Slot numbers 1 to 8 are part of each key string; the XAML must hold one entry per slot,
		/// and a new slot needs both a property here and a matching x:Key there.
		/// </summary>
		public static System.Windows.DataTemplate PlatingYarnCarrierSlot1ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot2ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot3ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot4ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot5ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot6ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot7ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierSlot8ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Same slot pattern as the yarn-carrier series above, keyed by its own property names, so
		/// each slot property resolves to its own entry.
		/// </summary>
		public static System.Windows.DataTemplate PlatingColorSlot1ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot2ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot3ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot4ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot5ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot6ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot7ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorSlot8ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// This series stops at slot 6, unlike the eight-slot plating series; the number of
		/// properties here sets which slots callers can reach.
		/// </summary>
		public static System.Windows.DataTemplate MultiSystemColorSlot1ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorSlot2ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorSlot3ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorSlot4ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorSlot5ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorSlot6ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// ColorSelectionPopupDataTemplate and the eight numbered plating popup properties below
		/// each have their own key, so every one needs its own dictionary entry.
		/// </summary>
		public static System.Windows.DataTemplate ColorSelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor1SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor2SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor3SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor4SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor5SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor6SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor7SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColor8SelectionPopupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Here the helper is called with ComboBoxDataTemplateSelector as T, so the XAML entry
		/// under this key must be an instance of that selector type; a plain DataTemplate under
		/// this key would fail the cast in the helper.
		/// </summary>
		public static Phx.Components.UI.BasicControls.Helpers.ComboBoxDataTemplateSelector CarriageSpeedComboBoxDataTemplateSelector
		{
			get
			{
				return GetFromDictionary<Phx.Components.UI.BasicControls.Helpers.ComboBoxDataTemplateSelector>();
			}
		}

		/// <summary>
		/// Same selector pattern as the property above; the returned object is whatever instance
		/// the wrapper hands back for this key.
		/// </summary>
		public static Phx.Components.UI.BasicControls.Helpers.ComboBoxDataTemplateSelector MachineSlowComboBoxDataTemplateSelector
		{
			get
			{
				return GetFromDictionary<Phx.Components.UI.BasicControls.Helpers.ComboBoxDataTemplateSelector>();
			}
		}

		/// <summary>
		/// The Yc and Ycu variants differ only by their key, so each maps to a separate dictionary
		/// entry.
		/// </summary>
		public static System.Windows.DataTemplate YarnMeasureWheelYcColorColumnDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate YarnMeasureWheelYcuColorColumnDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate JacquardColorSequenceDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// The "2" is part of the key, so this property and the one above look up different
		/// entries.
		/// </summary>
		public static System.Windows.DataTemplate JacquardColorSequence2DataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate ShapeLineCellGroupingDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate EditableShapeLineCellGroupingDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate DesignRegionToolTipTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate DesignRegionDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableItemColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PossibleYarnCarrierDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableItemYarnToColorAssignmentColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableItemShapeElementImportDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate YarnConsumptionDescriptionDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate PlatingYarnCarrierColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate ColorUsedInSintralFunctionToolTipDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate ColorPickerButtonDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate JacquardColorPickerButtonDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// The key is the property name exactly as spelled, so the XAML x:Key must use the same
		/// spelling for this lookup to find its entry.
		/// </summary>
		public static System.Windows.DataTemplate ColorPickerMearuementTableDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate ColorPickerParameterDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableItemLayerColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TechnicProcessingStatusDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Second six-slot series; its keys ("MultiSystemYarnCarrierSlotN...") are distinct from
		/// the "MultiSystemColorSlotN..." properties above even where the slot numbers match.
		/// </summary>
		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot1ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot2ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot3ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot4ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot5ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate MultiSystemYarnCarrierSlot6ColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate StitchLengthGroupAssigneeColumnDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate StitchLengthAssigneeColumnToolTipDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate StitchLengthGroupAssigneeColumnToolTipDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate BlockJacquardStartColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate BlockJacquardEndColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate YarnCollectionDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate YarnToColorAssignmentYarnElementDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// The Sfo and Fournisseur names are used as they stand; only the string itself matters to
		/// the lookup.
		/// </summary>
		public static System.Windows.DataTemplate TableSfoFournisseurIndexDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSfoFournisseurIndexColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableFormBorderColorColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableFormMarksColorDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSfoFournisseurGroupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSfoInitFournisseurGroupDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableGroupRelationDesignRegionDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSearchAndReplaceSearchItemsDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSearchAndReplaceReplaceExchangeItemsDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		public static System.Windows.DataTemplate TableSearchAndReplaceModeDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// Last of the properties; a new resource is added by declaring another getter with the
		/// same body and adding an entry with the identical key to the XAML file.
		/// </summary>
		public static System.Windows.DataTemplate TableTemplateVisibilityDataTemplate
		{
			get
			{
				return GetFromDictionary<System.Windows.DataTemplate>();
			}
		}

		/// <summary>
		/// The key parameter is filled by the compiler through CallerMemberName with the name of
		/// the calling member; for a property getter that is the property name, e.g.
		/// "TableTemplateVisibilityDataTemplate". Callers inside this class never pass it
		/// explicitly, so the key always equals the property name. T is chosen by the caller and
		/// must match the runtime type stored under that key.
		/// </summary>
		private static T GetFromDictionary<T>([System.Runtime.CompilerServices.CallerMemberName] string key = "")
		{
			// The cast to object first lets the conversion to T compile whatever GetValue's
			// declared return type is; the cast to T is then checked at run time and throws
			// InvalidCastException if the stored entry is not a T, while a null entry passes
			// through as null when T is a reference type.
			return (T)(object)ResourceDictionaryWrapper.GetValue(key);
		}
	}
}
