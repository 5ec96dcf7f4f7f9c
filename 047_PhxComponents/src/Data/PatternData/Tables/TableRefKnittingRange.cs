/*
 * Keeps the knitting range table held by grading data. It hands out free main keys (sub 0) and
 * free sub keys (1 to 99) under a main number, lists a main entry's sub entries, and saves all
 * entries as XML child elements. Add and Remove keep other tables' usage in step: each nonzero key
 * an entry points to (colors, stitch density and lengths, height measurement or formula, fill
 * module, fill pattern element, control data keys) is reported as newly used on Add or as released
 * on Remove. The base table then stores or drops the entry.
 */
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
	using System.Xml.Linq;
	using JetBrains.Annotations;
	using PatternData.Grading;
	using PatternData.Pattern;
	using PatternData.State;

	/// <summary>
	/// Class TableRefKnittingRange.
	/// Implements the <see cref="TableRefBase{T}" />
	/// Implements the <see cref="ITableRefKnittingRange" />
	/// </summary>
	/// <seealso cref="TableRefBase{T}" />
	/// <seealso cref="ITableRefKnittingRange" />
	internal class TableRefKnittingRange : TableRefBase<ITableItemRefKnittingRange>, ITableRefKnittingRange
	{
		/// <summary>
		/// Highest sub number GetNextFreeSubKey tries; sub 0 is the main key that
		/// GetNextFreeMainKey hands out, so sub keys run from 1 to 99.
		/// </summary>
		private const ushort MaxSubNumber = 99;

		public TableRefKnittingRange([NotNull] GradingData gradingData) : base(gradingData) { }

		/// <summary>
		/// Both views return the same Presenter; the casts throw InvalidCastException if it is not
		/// a GradingData.
		/// </summary>
		IGradingData ITableRefKnittingRange.GradingData => (IGradingData)Presenter;

		[NotNull] internal GradingData GradingData => (GradingData)Presenter;

		#region Factory

		public override ITableItemRefKnittingRange CreateItem() { return new TableItemRefKnittingRange(null); }

		#endregion

		public override TableKind Kind => TableKind.KnittingRangeType;

		#region Key allocation

		/// <summary>
		/// Returns the lowest main key (sub 0) not yet in the table, trying main numbers 1 to 655
		/// (the largest whose key fits into 16 bits) in order. With mains 1 and 2 present it
		/// returns main 3, sub 0. Returns Key16.Empty when every main number is taken.
		/// </summary>
		public Key16 GetNextFreeMainKey()
		{
			var result = Key16.Empty;
			for (var main = (ushort)1; main <= ushort.MaxValue / 100; main++)
			{
					// Each try reassigns result, so the value returned is the key just checked and
					// found absent.
					if(this.ContainsKey(result = result.CreateKnittingRangeKey(main, 0)) == false)
						return result;
			}
			return Key16.Empty;
		}

		/// <summary>
		/// Finds the lowest free sub key under the main number read from mainKey, whose own sub
		/// part is ignored, trying subs 1 to 99 in order. With main 3 holding subs 1 and 2 it
		/// returns main 3, sub 3; when all 99 are taken it returns Key16.Empty. It does not check
		/// that the main key itself is in the table.
		/// </summary>
		public Key16 GetNextFreeSubKey(Key16 mainKey)
		{
			Key16 result = Key16.Empty;
			var main = mainKey.GetKnittingRangeTypeMainNumber();
			for (ushort sub = 1; sub <= MaxSubNumber; sub++)
			{
					if (this.ContainsKey(result = result.CreateKnittingRangeKey(main, sub)) == false)
						return result;
			}
			return Key16.Empty;
		}

		#endregion Key allocation

		#region Query

		/// <summary>
		/// Keeps only sub entries whose MainIndex equals mainKey, sorted by Index, so the main
		/// entry is left out; an unknown main number yields an empty array. It reads base.Items,
		/// not the Items property below.
		/// </summary>
		public ITableItemRefKnittingRange[] GetSubItems(ushort mainKey) { return base.Items.Where(a => a.MainIndex == mainKey && a.IsSubItem == true).OrderBy(a => a.Index).ToArray(); }

		#endregion

		#region Enumeration -> PatternDataChangeInformer

		/// <summary>
		/// Exposes the entries as the concrete item type. Every stored entry must be a
		/// TableItemRefKnittingRange, or the Cast throws. A copy is taken under the lock.
		/// </summary>
		public System.Collections.Generic.IEnumerable<TableItemRefKnittingRange> Items
		{
			get
			{
				lock (items)
					return items.Values.Cast<TableItemRefKnittingRange>().ToList();
			}
		}

		#endregion Enumeration -> PatternDataChangeInformer

		#region IEditableTable

		/// <summary>
		/// Reports every nonzero key the new entry references with old key Key16.Empty, so the
		/// referenced tables count it as used, and only then lets the base table store it. A zero
		/// key means no reference and is skipped.
		/// </summary>
		public override bool Add(ITableItemRefKnittingRange item)
		{
			// depending table stuff
			if (item.YarnColorKey.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.YarnColorKey, TableKind.Color, item);
			if (item.FillId.Key.Key != 0)
				this.UpdateModuleUsed(KeKey16.Empty, item.FillId, item);
			if (item.FillPatternElementKeyOrId.Key.Key != 0)
				this.UpdatePatternElementUsed(Key16.Empty, item.FillPatternElementKeyOrId, item);
			if (item.StitchDensityKey.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.StitchDensityKey, TableKind.StitchDensity, item);
			if (item.StitchLengthFrontKey.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.StitchLengthFrontKey, TableKind.StitchLength, item);
			if (item.StitchLengthRearKey.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.StitchLengthRearKey, TableKind.StitchLength, item);
			if (item.AdditionalYarnColor1Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.AdditionalYarnColor1Key, TableKind.Color, item);
			if (item.AdditionalYarnColor2Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.AdditionalYarnColor2Key, TableKind.Color, item);
			if (item.AdditionalYarnColor3Key.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.AdditionalYarnColor3Key, TableKind.Color, item);
			// The height keys are nullable; both null and zero mean no reference.
			if (item.HeightByMeasurementKey != null && item.HeightByMeasurementKey.Value.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.HeightByMeasurementKey.Value, TableKind.Measurement2, item);
			if (item.HeightByFormulaKey != null && item.HeightByFormulaKey.Value.Key != 0)
				this.UpdateTableUsed(Key16.Empty, item.HeightByFormulaKey.Value, TableKind.Formula, item);
			// Only four control data kinds carry table references; other kinds pass through the
			// switch untouched. A null key is passed on as Key16.Empty, and here the table itself,
			// not the item, is given as source.
			foreach (var cds in item.ControlDataValues)
			{
				switch (cds.Kind)
				{
					case ControlDataKind.CarriageSpeed:
						var cds11 = (IControlDataCarriageSpeed)cds;
						this.UpdateTableUsed(Key16.Empty, cds11.Key ?? Key16.Empty, TableKind.CarriageSpeed, this);
						break;
					case ControlDataKind.CA:
						var cds37 = (IControlDataCA)cds;
						var ca = cds37.Key ?? Key16.Empty;
						this.UpdateColorArrangementUsed(Key16.Empty, ca, this);
						break;
					case ControlDataKind.TakeDownMain:
						var cds5 = (IControlDataTakeDownMain)cds;
						this.UpdateTableUsed(Key16.Empty, cds5.Key ?? Key16.Empty, TableKind.TakeDownMain, this);
						break;
					case ControlDataKind.TakeDownAuxiliary:
						var cds7 = (IControlDataTakeDownAuxiliary)cds;
						this.UpdateTableUsed(Key16.Empty, cds7.Key ?? Key16.Empty, TableKind.TakeDownAuxiliary, this);
						break;
				}
			}

			return base.Add(item);
		}

		/// <summary>
		/// Mirror of Add: each nonzero reference of the stored entry is reported with new key
		/// Key16.Empty before the base removal, while the entry can still be read. An unknown key
		/// skips this and goes straight to the base.
		/// </summary>
		public override bool Remove(Key16 key, bool setModified)
		{
			if (this.ContainsKey(key))
			{
				var item = this[key];
				// depending table stuff
				if (item.YarnColorKey.Key != 0)
					this.UpdateTableUsed(item.YarnColorKey, Key16.Empty, TableKind.Color, item);
				if (item.FillId.Key.Key != 0)
					this.UpdateModuleUsed(item.FillId, KeKey16.Empty, item);
				if (item.FillPatternElementKeyOrId.Key.Key != 0)
					this.UpdatePatternElementUsed(item.FillPatternElementKeyOrId, Key16.Empty, item);
				if (item.StitchDensityKey.Key != 0)
					this.UpdateTableUsed(item.StitchDensityKey, Key16.Empty, TableKind.StitchDensity, item);
				if (item.StitchLengthFrontKey.Key != 0)
					this.UpdateTableUsed(item.StitchLengthFrontKey, Key16.Empty, TableKind.StitchLength, item);
				if (item.StitchLengthRearKey.Key != 0)
					this.UpdateTableUsed(item.StitchLengthRearKey, Key16.Empty, TableKind.StitchLength, item);
				if (item.AdditionalYarnColor1Key.Key != 0)
					this.UpdateTableUsed(item.AdditionalYarnColor1Key, Key16.Empty, TableKind.Color, item);
				if (item.AdditionalYarnColor2Key.Key != 0)
					this.UpdateTableUsed(item.AdditionalYarnColor2Key, Key16.Empty, TableKind.Color, item);
				if (item.AdditionalYarnColor3Key.Key != 0)
					this.UpdateTableUsed(item.AdditionalYarnColor3Key, Key16.Empty, TableKind.Color, item);
				if (item.HeightByMeasurementKey != null && item.HeightByMeasurementKey.Value.Key != 0)
					this.UpdateTableUsed(item.HeightByMeasurementKey.Value, Key16.Empty, TableKind.Measurement2, item);
				if (item.HeightByFormulaKey != null && item.HeightByFormulaKey.Value.Key != 0)
					this.UpdateTableUsed(item.HeightByFormulaKey.Value, Key16.Empty, TableKind.Formula, item);
				foreach (var cds in item.ControlDataValues)
				{
					switch (cds.Kind)
					{
						case ControlDataKind.CarriageSpeed:
							var cds11 = (IControlDataCarriageSpeed)cds;
							this.UpdateTableUsed(cds11.Key ?? Key16.Empty, Key16.Empty, TableKind.CarriageSpeed, this);
							break;
						case ControlDataKind.CA:
							var cds37 = (IControlDataCA)cds;
							var ca = cds37.Key ?? Key16.Empty;
							this.UpdateColorArrangementUsed(ca, Key16.Empty, this);
							break;
						case ControlDataKind.TakeDownMain:
							var cds5 = (IControlDataTakeDownMain)cds;
							this.UpdateTableUsed(cds5.Key ?? Key16.Empty, Key16.Empty, TableKind.TakeDownMain, this);
							break;
						case ControlDataKind.TakeDownAuxiliary:
							var cds7 = (IControlDataTakeDownAuxiliary)cds;
							this.UpdateTableUsed(cds7.Key ?? Key16.Empty, Key16.Empty, TableKind.TakeDownAuxiliary, this);
							break;
					}
				}
			}

			return base.Remove(key, setModified);
		}

		#endregion IEditableTable

		#region Load/Save

		/// <summary>
		/// Writes the table in the format version the schema gives for dataset011. Version -1
		/// writes nothing and returns null. Version 1 appends one e element per entry, built by
		/// that entry's own Save, while holding the items lock. Any other version throws
		/// VersionNotFoundException naming this type and the version.
		/// </summary>
		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			var version = schema[StorageDataIdentifier.dataset011];
			switch (version)
			{
				case -1:
					return null;
				case 1:
					lock (items)
					{
						foreach (var entry in items)
							targetNode.Add(entry.Value.Save(schema, new YElement("e")));
					}
					// The v attribute is set only when at least one entry was written, so an empty
					// table returns null unless targetNode came with attributes of its own. With
					// two entries the node gets two e children and v=1, and is returned.
					if (targetNode.HasElements)
						targetNode.SetAttributeValue("v", version);
					return targetNode.HasAttributes ? targetNode : null;
				default:
					throw new System.Data.VersionNotFoundException($@"{this.GetType().FullName}: {version}");
			}
		} // Save

		#endregion Load/Save
	}
}
