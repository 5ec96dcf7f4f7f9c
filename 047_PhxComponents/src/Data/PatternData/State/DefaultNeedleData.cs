/*
 * Keeps one default value for each kind of per-needle pattern data and, built from those values,
 * one buffer per kind sized to the needle count and stored in a dictionary keyed by
 * NeedleDataKind. The constructor seeds the scalar defaults, lets AllocDefaultBuffers create every
 * buffer, and then sets the Empty… values. AllocDefaultBuffers also builds a VisualSymbol buffer
 * from the SymbolId buffer, padded by 40 entries on each side. InitFrom copies another instance's
 * defaults and needle count, then either rebuilds the buffers or pushes the new defaults into the
 * existing ones. Get returns the stored buffer, or a PhxClone of it when IsUndoAbility is off.
 */
#region Using Directives
using System.Collections.Generic;
using Phx.Components.Data.PatternData;
#endregion Using Directives

namespace Phx.Components.Data.PatternData.State
{
	internal partial class DefaultNeedleData : IDefaultNeedleData, Phx.Components.Data.PatternData.IDataContract
	{
		#region Fields

		/// <summary>
		/// Needle count that AllocDefaultBuffers sizes each buffer to; AllocDefaultBuffers and
		/// InitFrom both overwrite it.
		/// </summary>
		private int needles;
		/// <summary>
		/// Scalar defaults, one per data kind; those the constructor does not assign start at their
		/// type's default value.
		/// </summary>
		private SymbolId defaultSymbolIdValue;
		private Phx.Components.Data.Key16 defaultColorIndexFrontValue;
		private Phx.Components.Data.Key16 defaultColorIndexRearValue;
		private NeedleActionId defaultNeedleActionFrontValue;
		private NeedleActionId defaultNeedleActionRearValue;
		private Phx.Components.Data.KeKey16 defaultKeKeyValue;
		private Phx.Components.Data.Key16 defaultStitchLengthIndexFrontValue;
		private Phx.Components.Data.Key16 defaultStitchLengthIndexRearValue;
		private StitchLengthSecondKind defaultStitchLengthSecondFrontValue;
		private StitchLengthSecondKind defaultStitchLengthSecondRearValue;
		/// <summary>
		/// The constructor raises this field, the other three offsets, SourceRow, SourceNeedle and
		/// YarnArea to their type's MaxValue, and sets both needle actions to NeedleActionId.Not.
		/// </summary>
		private ushort defaultKeOffsetXValue;
		private ushort defaultKeOffsetYValue;
		private ushort defaultCaOffsetXValue;
		private ushort defaultCaOffsetYValue;
		private NeedleAllocationId defaultNeedleAllocationValue;
		private Phx.Components.Data.KeKey16 defaultFormModuleKey;
		private Phx.Components.Data.KeKey16 defaultFormModuleKeyL1;
		private Phx.Components.Data.PatternData.FormFlags defaultFormFlagsValue;
		private Phx.Components.Data.PatternData.FormFlags defaultFormFlagsL1Value;
		private byte defaultTransferBlockingValue;
		private byte defaultTechnicInsertionValue;
		private ExpandFlags defaultExpandFlagValue;
		private FormPieceSeparationFlags defaultFormPieceSeparationValue;
		private uint defaultSourceRowValue;
		private ushort defaultSourceNeedleValue;
		private NeedleTransparency defaultTransparencyValue;
		private Phx.Components.Data.Key16 defaultShapeLineKeyLeftValue;
		private Phx.Components.Data.Key16 defaultShapeLineKeyTopValue;
		private Phx.Components.Data.Key16 defaultShapeLineKeyRightValue;
		private Phx.Components.Data.Key16 defaultShapeLineKeyBottomValue;
		private uint defaultYarnAreaValue;
		private int defaultDesignVisualRowValue;
		private NeedleRangeMark defaultRangeMarkValue;
		private Phx.Components.Data.Key16 defaultRasterReferenceKeyValue;
		private Phx.Components.Data.FKey32 defaultRasterNarrowingKeyValue;
		private byte defaultProtectionFlagValue;
		private byte defaultChangedFlagValue;
		private Phx.Components.Data.JKey16 defaultJacquardKeyValue;
		private Phx.Components.Data.Key16 defaultYcDefinitionColorKeyFrontValue;
		private Phx.Components.Data.Key16 defaultYcDefinitionColorKeyRearValue;
		private Phx.Components.Data.Key16 defaultWarpYcColorKeyValue;
		private WarpRotationKind defaultWarpRotationValue;
		private DeleteFlags defaultDeleteFlagsValue;
		private SystemModificationKind defaultSystemModificationFrontValue;
		private SystemModificationKind defaultSystemModificationRearValue;
		private Phx.Components.Data.Key16 defaultFormBorderColorKeyValue;
		private Phx.Components.Data.Key16 defaultFormMarkKeyValue;
		private KwLayer defaultRowLayerValue;
		private uint defaultDistortionsValue;

		/// <summary>
		/// Buffer for each NeedleDataKind. The IsUndoAbility setter and InitFrom without allocation
		/// index it by enum value, so each kind they visit needs an entry or a KeyNotFoundException
		/// is thrown. The reference is readonly, so AllocDefaultBuffers replaces entries inside
		/// this one dictionary.
		/// </summary>
		readonly Dictionary<NeedleDataKind, NeedleDataBase> defaultNeedleData = new Dictionary<NeedleDataKind, NeedleDataBase>();
		/// <summary>
		/// Starts true, so Get returns the stored buffers until the setter turns this off.
		/// </summary>
		bool isUndoAbility = true;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Builds the defaults and all buffers for the given number of needles.
		/// </summary>
		public DefaultNeedleData(int needles)
		{
			this.needles = needles;
			// These assignments come before AllocDefaultBuffers, which reads the Default… values
			// while it builds each buffer.
			this.defaultNeedleActionFrontValue = NeedleActionId.Not;
			this.defaultNeedleActionRearValue = NeedleActionId.Not;
			this.defaultKeOffsetXValue = ushort.MaxValue;
			this.defaultKeOffsetYValue = ushort.MaxValue;
			this.defaultCaOffsetXValue = ushort.MaxValue;
			this.defaultCaOffsetYValue = ushort.MaxValue;
			this.defaultSourceRowValue = uint.MaxValue;
			this.defaultSourceNeedleValue = ushort.MaxValue;
			this.defaultYarnAreaValue = uint.MaxValue;

			// Creates every buffer, VisualSymbol included, before the Empty… values are set below.
			AllocDefaultBuffers(needles);

			// The Empty… values repeat the sentinels given to the defaults above: SymbolId.Empty,
			// NeedleActionId.Not and each type's MaxValue.
			this.EmptySymbolIdValue = SymbolId.Empty;
			this.EmptyNeedleActionFrontValue = NeedleActionId.Not;
			this.EmptyNeedleActionRearValue = NeedleActionId.Not;
			this.EmptyKeOffsetXValue = ushort.MaxValue;
			this.EmptyKeOffsetYValue = ushort.MaxValue;
			this.EmptyCaOffsetXValue = ushort.MaxValue;
			this.EmptyCaOffsetYValue = ushort.MaxValue;
			this.EmptySourceRowValue = uint.MaxValue;
			this.EmptySourceNeedleValue = ushort.MaxValue;
			this.EmptyYarnAreaValue = uint.MaxValue;
		}

		/// <summary>
		/// Replaces every buffer with a new one of needleCount entries. Each is given the current
		/// Default… value for both constructor arguments, so data held in the previous buffers is
		/// dropped. Calling it with a new count rebuilds all buffers at that width.
		/// </summary>
		public void AllocDefaultBuffers(int needleCount)
		{
			// Stored first because every constructor call below reads the field, not the
			// parameter.
			needles = needleCount;

			defaultNeedleData[NeedleDataKind.SymbolId] =
				new NeedleDataSymbolId(needles, DefaultSymbolIdValue, DefaultSymbolIdValue);

			defaultNeedleData[NeedleDataKind.NeedleActionFront] =
				new NeedleDataNeedleActionFront(needles, DefaultNeedleActionFrontValue, DefaultNeedleActionFrontValue);

			// Rear-side buffers get RackingValue = 0 in their initializer; front-side ones keep
			// whatever their class sets.
			defaultNeedleData[NeedleDataKind.NeedleActionRear] =
				new NeedleDataNeedleActionRear(needles, DefaultNeedleActionRearValue, DefaultNeedleActionRearValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.ColorIndexFront] =
				new NeedleDataColorIndexFront(needles, DefaultColorIndexFrontValue, DefaultColorIndexFrontValue);

			defaultNeedleData[NeedleDataKind.ColorIndexRear] =
				new NeedleDataColorIndexRear(needles, DefaultColorIndexRearValue, DefaultColorIndexRearValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.StitchLengthIndexFront] =
				new NeedleDataStitchLengthIndexFront(needles, DefaultStitchLengthIndexFrontValue, DefaultStitchLengthIndexFrontValue);

			defaultNeedleData[NeedleDataKind.StitchLengthIndexRear] =
				new NeedleDataStitchLengthIndexRear(needles, DefaultStitchLengthIndexRearValue, DefaultStitchLengthIndexRearValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.NeedleAllocationFront] =
				new NeedleDataNeedleAllocationFront(needles, DefaultNeedleAllocationValue, DefaultNeedleAllocationValue);

			defaultNeedleData[NeedleDataKind.NeedleAllocationRear] =
				new NeedleDataNeedleAllocationRear(needles, DefaultNeedleAllocationValue, DefaultNeedleAllocationValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.NeedleAllocationAuxFront] =
				new NeedleDataNeedleAllocationAuxFront(needles, DefaultNeedleAllocationValue, DefaultNeedleAllocationValue);

			defaultNeedleData[NeedleDataKind.NeedleAllocationAuxRear] =
				new NeedleDataNeedleAllocationAuxRear(needles, DefaultNeedleAllocationValue, DefaultNeedleAllocationValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.KeKey] =
				new NeedleDataKeKey(needles, DefaultKeKeyValue, DefaultKeKeyValue);

			defaultNeedleData[NeedleDataKind.KeOffsetX] =
				new NeedleDataKeOffsetX(needles, DefaultKeOffsetXValue, DefaultKeOffsetXValue);

			defaultNeedleData[NeedleDataKind.KeOffsetY] =
				new NeedleDataKeOffsetY(needles, DefaultKeOffsetYValue, DefaultKeOffsetYValue);

			defaultNeedleData[NeedleDataKind.CaOffsetX] =
				new NeedleDataCaOffsetX(needles, DefaultCaOffsetXValue, DefaultCaOffsetXValue);

			defaultNeedleData[NeedleDataKind.CaOffsetY] =
				new NeedleDataCaOffsetY(needles, DefaultCaOffsetYValue, DefaultCaOffsetYValue);

			defaultNeedleData[NeedleDataKind.FormModuleKey] =
				new NeedleDataFormModuleKey(needles, DefaultFormModuleKey, DefaultFormModuleKey);

			defaultNeedleData[NeedleDataKind.FormModuleKeyL1] =
				new NeedleDataFormModuleKeyL1(needles, DefaultFormModuleKeyL1, DefaultFormModuleKeyL1);

			defaultNeedleData[NeedleDataKind.FormFlags] =
				new NeedleDataFormFlags(needles, DefaultFormFlagsValue, DefaultFormFlagsValue);

			defaultNeedleData[NeedleDataKind.FormFlagsL1] =
				new NeedleDataFormFlagsL1(needles, DefaultFormFlagsL1Value, DefaultFormFlagsL1Value);

			defaultNeedleData[NeedleDataKind.StitchLengthSecondFront] =
				new NeedleDataStitchLengthSecondFront(needles, DefaultStitchLengthSecondFrontValue, DefaultStitchLengthSecondFrontValue);

			defaultNeedleData[NeedleDataKind.StitchLengthSecondRear] =
				new NeedleDataStitchLengthSecondRear(needles, DefaultStitchLengthSecondRearValue, DefaultStitchLengthSecondRearValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.TransferBlocking] =
				new NeedleDataTransferBlocking(needles, DefaultTransferBlockingValue, DefaultTransferBlockingValue);

			defaultNeedleData[NeedleDataKind.TechnicInsertion] =
				new NeedleDataTechnicInsertion(needles, DefaultTechnicInsertionValue, DefaultTechnicInsertionValue);

			defaultNeedleData[NeedleDataKind.ExpandFlags] =
				new NeedleDataExpandFlag(needles, DefaultExpandFlagValue, DefaultExpandFlagValue);

			defaultNeedleData[NeedleDataKind.FormPieceSeparation] =
				new NeedleDataFormPieceSeparation(needles, DefaultFormPieceSeparationValue, DefaultFormPieceSeparationValue);

			// The three selection kinds take SelectionKind.None directly instead of a stored
			// default field.
			defaultNeedleData[NeedleDataKind.Selection] =
				new NeedleDataSelection(needles, SelectionKind.None, SelectionKind.None);

			defaultNeedleData[NeedleDataKind.SelectionSearchHit] =
				new NeedleDataSelectionSearchHit(needles, SelectionKind.None, SelectionKind.None);

			defaultNeedleData[NeedleDataKind.SelectionSearchResult] =
				new NeedleDataSelectionSearchResult(needles, SelectionKind.None, SelectionKind.None);

			defaultNeedleData[NeedleDataKind.SourceRow] =
				new NeedleDataSourceRow(needles, DefaultSourceRowValue, DefaultSourceRowValue);

			defaultNeedleData[NeedleDataKind.SourceNeedle] =
				new NeedleDataSourceNeedle(needles, DefaultSourceNeedleValue, DefaultSourceNeedleValue);

			defaultNeedleData[NeedleDataKind.Transparency] =
				new NeedleDataTransparency(needles, DefaultTransparencyValue, DefaultTransparencyValue);

			defaultNeedleData[NeedleDataKind.ShapeLineKeyLeft] =
				new NeedleDataShapeLineKeyLeft(needles, DefaultShapeLineKeyLeftValue, DefaultShapeLineKeyLeftValue);

			defaultNeedleData[NeedleDataKind.ShapeLineKeyRight] =
				new NeedleDataShapeLineKeyRight(needles, DefaultShapeLineKeyRightValue, DefaultShapeLineKeyRightValue);
			
			defaultNeedleData[NeedleDataKind.ShapeLineKeyTop] =
				new NeedleDataShapeLineKeyTop(needles, DefaultShapeLineKeyTopValue, DefaultShapeLineKeyTopValue);

			defaultNeedleData[NeedleDataKind.ShapeLineKeyBottom] =
				new NeedleDataShapeLineKeyBottom(needles, DefaultShapeLineKeyBottomValue, DefaultShapeLineKeyBottomValue);

			defaultNeedleData[NeedleDataKind.YarnArea] =
				new NeedleDataYarnArea(needles, DefaultYarnAreaValue, DefaultYarnAreaValue);

			defaultNeedleData[NeedleDataKind.DesignVisualRow] =
				new NeedleDataDesignVisualRow(needles, DefaultDesignVisualRowValue, DefaultDesignVisualRowValue);

			defaultNeedleData[NeedleDataKind.NeedleRangeMarks] =
				new NeedleDataRangeMarks(needles, DefaultRangeMarkValue, DefaultRangeMarkValue);

			// The fadeout and reference-key buffers read DefaultRasterFadeoutKeyValue and
			// DefaultRasterFormKeyValue.
			defaultNeedleData[NeedleDataKind.FormFadeoutKey] =
				new NeedleDataFormFadeoutKey(needles, DefaultRasterFadeoutKeyValue, DefaultRasterFadeoutKeyValue);

			defaultNeedleData[NeedleDataKind.FormReferenceKey] =
				new NeedleDataFormReferenceReferenceKey(needles, DefaultRasterFormKeyValue, DefaultRasterFormKeyValue);

			defaultNeedleData[NeedleDataKind.ProtectionFlag] =
				new NeedleDataProtectionFlag(needles, DefaultProtectionFlagValue, DefaultProtectionFlagValue);

			defaultNeedleData[NeedleDataKind.ChangedFlag] =
				new NeedleDataChangedFlag(needles, DefaultChangedFlagValue, DefaultChangedFlagValue);

			defaultNeedleData[NeedleDataKind.JacquardKey] =
				new NeedleDataJacquardKey(needles, DefaultJacquardKeyValue, DefaultJacquardKeyValue);

			defaultNeedleData[NeedleDataKind.YcDefinitionColorKeyFront] =
				new NeedleDataYcDefinitionColorKeyFront(needles, DefaultYcDefinitionColorKeyFrontValue, DefaultYcDefinitionColorKeyFrontValue);

			defaultNeedleData[NeedleDataKind.YcDefinitionColorKeyRear] =
				new NeedleDataYcDefinitionColorKeyRear(needles, DefaultYcDefinitionColorKeyRearValue, DefaultYcDefinitionColorKeyRearValue) { RackingValue = 0 };

			defaultNeedleData[NeedleDataKind.WarpRotation] =
				new NeedleDataWarpRotation(needles, DefaultWarpRotationValue, DefaultWarpRotationValue);

			defaultNeedleData[NeedleDataKind.WarpYcColorKey] =
				new NeedleDataWarpYcColorKey(needles, DefaultWarpYcColorKeyValue, DefaultWarpYcColorKeyValue);

			defaultNeedleData[NeedleDataKind.DeleteFlags] =
				new NeedleDataDeleteFlags(needles, DefaultDeleteFlagsValue, DefaultDeleteFlagsValue);

			defaultNeedleData[NeedleDataKind.SystemModificationFront] =
				new NeedleDataSystemModificationFront(needles, DefaultSystemModificationFrontValue, DefaultSystemModificationFrontValue);


			defaultNeedleData[NeedleDataKind.SystemModificationRear] =
				new NeedleDataSystemModificationRear(needles, DefaultSystemModificationRearValue, DefaultSystemModificationRearValue);

			defaultNeedleData[NeedleDataKind.FormBorderColorKey] =
				new NeedleDataFormFormBorderColorKey(needles, DefaultFormBorderColorKeyValue, DefaultFormBorderColorKeyValue);

			defaultNeedleData[NeedleDataKind.FormMarkKey] =
				new NeedleDataFormMarkKey(needles, DefaultFormMarkKeyValue, DefaultFormMarkKeyValue);

			defaultNeedleData[NeedleDataKind.RowLayer] =
				new NeedleDataRowLayer(needles, DefaultRowLayerValue, DefaultRowLayerValue);

			defaultNeedleData[NeedleDataKind.Distortions] =
				new NeedleDataDistortions(needles, DefaultDistortionsValue, DefaultDistortionsValue);


			// VisualSymbol spans the needle width plus 40 padding slots on each side. For example,
			// needles = 100 gives length 180, with padding at 0–39 and 140–179 and needle data at
			// 40–139. With needles = 0 the array holds the 80 padding slots only.
			var initValues = new SymbolId[needles + 80];
			// Fixed id written into every padding slot.
			var emptyId = (SymbolId)1336;
			// i counts up from the left end while j counts down from the right end, so 40 steps
			// fill both paddings at once.
			for (int i = 0, j = initValues.Length - 1; i < 40; i++, j--)
			{
				initValues[i] =
				initValues[j] = emptyId;
			}

			// Copies the SymbolId buffer in at offset 40, between the two paddings.
			defaultNeedleData[NeedleDataKind.SymbolId].CopyTo(initValues, 40);

			// Replacement id made from the default front and rear needle actions. It is computed
			// once here, so changing those defaults later has no effect until the buffers are
			// allocated again.
			var notEmptyDefaultId = NeedleDataConverter.CreateSymbolId(DefaultNeedleActionFrontValue, DefaultNeedleActionRearValue);

			// The bounds keep the loop inside the needle section, so padding slots are never
			// replaced. With needles = 100 it visits indices 40 to 139.
			for (int i = 40; i < initValues.Length - 40; i++)
			{
				// The cast to ushort tests the raw id value; only needles whose copied SymbolId is
				// zero get the replacement.
				if ((ushort)initValues[i] == 0)
					initValues[i] = notEmptyDefaultId;
			}
			// VisualSymbol is built from this prepared array rather than from a default pair, so
			// only a new allocation rebuilds it.
			defaultNeedleData[NeedleDataKind.VisualSymbol] = new NeedleDataVisualSymbol(initValues);
		}

		/// <summary>
		/// Explicit interface entry that forwards to the internal overload. The cast throws
		/// InvalidCastException when source is some other implementation of IDefaultNeedleData.
		/// </summary>
		void IDefaultNeedleData.InitFrom(IDefaultNeedleData source, bool withAllocBuffers)
		{
			InitFrom((DefaultNeedleData)source, withAllocBuffers); // interface method only for IOC -> internal access
		}

		/// <summary>
		/// Copies every default value and the needle count from source. When withAllocBuffers is
		/// true, all buffers are rebuilt at the source's width. When it is false, each existing
		/// buffer except VisualSymbol receives its new default through SetDefaultToNewValue, and
		/// VisualSymbol keeps its current contents.
		/// </summary>
		internal void InitFrom(DefaultNeedleData source, bool withAllocBuffers = true)
		{
			// The earlier defaults are read from source's fields and the later ones through its
			// Default… properties; both are assigned into this instance's fields.
			defaultSymbolIdValue = source.defaultSymbolIdValue;
			defaultNeedleActionFrontValue = source.defaultNeedleActionFrontValue;
			defaultNeedleActionRearValue = source.defaultNeedleActionRearValue;
			defaultColorIndexFrontValue = source.defaultColorIndexFrontValue;
			defaultColorIndexRearValue = source.defaultColorIndexRearValue;
			defaultStitchLengthIndexFrontValue = source.defaultStitchLengthIndexFrontValue;
			defaultStitchLengthIndexRearValue = source.defaultStitchLengthIndexRearValue;
			defaultNeedleAllocationValue = source.defaultNeedleAllocationValue;
			defaultKeKeyValue = source.defaultKeKeyValue;
			defaultKeOffsetXValue = source.defaultKeOffsetXValue;
			defaultKeOffsetYValue = source.defaultKeOffsetYValue;
			defaultCaOffsetXValue = source.defaultCaOffsetXValue;
			defaultCaOffsetYValue = source.defaultCaOffsetYValue;
			defaultFormModuleKey = source.defaultFormModuleKey;
			defaultFormModuleKeyL1 = source.defaultFormModuleKeyL1;
			defaultFormFlagsValue = source.defaultFormFlagsValue;
			defaultFormFlagsL1Value = source.defaultFormFlagsL1Value;
			defaultStitchLengthSecondFrontValue = source.defaultStitchLengthSecondFrontValue;
			defaultStitchLengthSecondRearValue = source.defaultStitchLengthSecondRearValue;
			defaultTransferBlockingValue = source.defaultTransferBlockingValue;
			defaultTechnicInsertionValue = source.defaultTechnicInsertionValue;
			defaultExpandFlagValue = source.defaultExpandFlagValue;
			defaultFormPieceSeparationValue = source.defaultFormPieceSeparationValue;
			defaultSourceRowValue = source.defaultSourceRowValue;
			defaultSourceNeedleValue = source.defaultSourceNeedleValue;
			defaultTransparencyValue = source.defaultTransparencyValue;
			defaultShapeLineKeyLeftValue = source.defaultShapeLineKeyLeftValue;
			defaultShapeLineKeyRightValue = source.defaultShapeLineKeyRightValue;
			defaultShapeLineKeyTopValue = source.defaultShapeLineKeyTopValue;
			defaultShapeLineKeyBottomValue = source.defaultShapeLineKeyBottomValue;
			defaultYarnAreaValue = source.defaultYarnAreaValue;
			defaultDesignVisualRowValue = source.defaultDesignVisualRowValue;
			defaultRangeMarkValue = source.defaultRangeMarkValue;
			defaultRasterReferenceKeyValue = source.defaultRasterReferenceKeyValue;
			defaultRasterNarrowingKeyValue = source.defaultRasterNarrowingKeyValue;
			defaultProtectionFlagValue = source.defaultProtectionFlagValue;
			defaultChangedFlagValue = source.defaultChangedFlagValue;
			defaultJacquardKeyValue = source.defaultJacquardKeyValue;
			defaultYcDefinitionColorKeyFrontValue = source.defaultYcDefinitionColorKeyFrontValue;
			defaultYcDefinitionColorKeyRearValue = source.defaultYcDefinitionColorKeyRearValue;
			defaultWarpYcColorKeyValue = source.DefaultWarpYcColorKeyValue;
			defaultWarpRotationValue = source.DefaultWarpRotationValue;
			defaultDeleteFlagsValue = source.DefaultDeleteFlagsValue;

			defaultSystemModificationFrontValue = source.DefaultSystemModificationFrontValue;
			defaultSystemModificationRearValue = source.DefaultSystemModificationRearValue;

			defaultFormBorderColorKeyValue = source.DefaultFormBorderColorKeyValue;
			defaultFormMarkKeyValue = source.DefaultFormMarkKeyValue;
			defaultRowLayerValue = source.DefaultRowLayerValue;
			defaultDistortionsValue = source.DefaultDistortionsValue;

			// Copied before the branch, so AllocDefaultBuffers sizes the new buffers to the
			// source's needle count.
			needles = source.needles;

			// With allocation, the buffers are built fresh from the copied defaults and their old
			// contents are discarded.
			if (withAllocBuffers)
				AllocDefaultBuffers(needles);
			else
			{
				// Enum.GetValues, reached through the enum type name, lists every NeedleDataKind,
				// and each listed kind must already have a buffer in the dictionary.
				foreach (NeedleDataKind kind in NeedleDataKind.GetValues(typeof(NeedleDataKind)))
				{
					// VisualSymbol is skipped because AllocDefaultBuffers builds it from an array,
					// not from a single default value passed to SetDefaultToNewValue.
					if (kind != NeedleDataKind.VisualSymbol)
						defaultNeedleData[kind].SetDefaultToNewValue(this.GetDefaultValue(kind));
				}
			}
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Controls whether Get returns stored buffers (true) or clones of them (false). Setting it
		/// also passes the value to the buffers.
		/// </summary>
		public bool IsUndoAbility
		{
			get { return isUndoAbility; }
			set
			{
				isUndoAbility = value;

				// Visits every enum value, VisualSymbol included, and sets the flag on the buffer
				// held for it at that moment.
				foreach (var item in NeedleDataKind.GetValues(typeof(NeedleDataKind)))
				{
					defaultNeedleData[(NeedleDataKind)item].IsUndoAbility = value;
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns the buffer for requestId cast to T. A missing kind throws KeyNotFoundException,
		/// and a buffer that is not a T throws InvalidCastException.
		/// </summary>
		public T Get<T>(NeedleDataKind requestId) where T : INeedleDataBase
		{
			// With undo ability off, the caller gets a PhxClone instead of the stored instance.
			if (!IsUndoAbility)
				return (T)(object)defaultNeedleData[requestId].PhxClone();

			// Going through object lets a NeedleDataBase be cast to the generic T. The stored
			// instance is returned here, so changes made through it reach the held buffer.
			return (T)(object)defaultNeedleData[requestId];
		}

		/// <summary>
		/// Unlike Get&lt;T&gt;, this overload ignores IsUndoAbility and always returns the stored
		/// instance.
		/// </summary>
		public INeedleDataBase Get(NeedleDataKind requestId)
		{
			return defaultNeedleData[requestId];
		}


		#endregion Methods
	}
}
