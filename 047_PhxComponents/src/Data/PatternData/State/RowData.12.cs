/*
 * Maps control-data kinds to short tag strings, converts form-flag part numbers into
 * form-piece-separation data, and serializes one row's state into a YElement tree.
 * ControlDataTagNames fills a shared static forward map on first access and builds the reverse map
 * in the same locked step. TagNamesOfControlData reads that property first, so the reverse map is
 * filled before it is returned. For schema version 17, Save writes row fields as attributes, then
 * each used control data under an "n0" child and each used needle data as Base64 LZ4 text under an
 * "n1" child. The tags Save writes come from its own switches, not from the tag-name maps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.DataStructures;

namespace Phx.Components.Data.PatternData.State {
	internal partial class RowData : IRowData {

		#region Define Control Data:

		/// <summary>
		/// Lazily fills the static forward map from each listed ControlDataKind to a string equal
		/// to its member name. Every call returns the same shared dictionary instance, not a copy,
		/// so writing to it changes the map for every RowData.
		/// </summary>
		private static Dictionary<ControlDataKind, string> ControlDataTagNames {
			get {
				// The lock on the dictionary itself makes the empty check and the fill one step,
				// so a second thread waiting here sees a non-empty map and skips the fill. The
				// reverse map is built inside the same lock.
				lock (controlDataTagNames) {
					// An empty map is the only trigger for filling, so once any entry exists this
					// block is skipped. Kinds not listed here, such as AE or Repeater, get no tag
					// name and no reverse entry.
					if (controlDataTagNames.Count == 0) {
						controlDataTagNames[ControlDataKind.AA] = "AA";
						controlDataTagNames[ControlDataKind.AB] = "AB";
						controlDataTagNames[ControlDataKind.AC] = "AC";
						controlDataTagNames[ControlDataKind.AD] = "AD";
						controlDataTagNames[ControlDataKind.AF] = "AF";
						controlDataTagNames[ControlDataKind.AG] = "AG";
						controlDataTagNames[ControlDataKind.AH] = "AH";
						controlDataTagNames[ControlDataKind.AI] = "AI";
						controlDataTagNames[ControlDataKind.AJ] = "AJ";
						controlDataTagNames[ControlDataKind.AK] = "AK";
						controlDataTagNames[ControlDataKind.BA] = "BA";
						controlDataTagNames[ControlDataKind.BB] = "BB";
						controlDataTagNames[ControlDataKind.BC] = "BC";
						controlDataTagNames[ControlDataKind.BD] = "BD";
						controlDataTagNames[ControlDataKind.BE] = "BE";
						controlDataTagNames[ControlDataKind.BF] = "BF";
						controlDataTagNames[ControlDataKind.BG] = "BG";
						controlDataTagNames[ControlDataKind.BH] = "BH";
						controlDataTagNames[ControlDataKind.BI] = "BI";
						controlDataTagNames[ControlDataKind.BJ] = "BJ";
						controlDataTagNames[ControlDataKind.BK] = "BK";
						controlDataTagNames[ControlDataKind.CA] = "CA";
						controlDataTagNames[ControlDataKind.CB] = "CB";
						controlDataTagNames[ControlDataKind.CC] = "CC";
						controlDataTagNames[ControlDataKind.CD] = "CD";
						controlDataTagNames[ControlDataKind.CE] = "CE";
						controlDataTagNames[ControlDataKind.CF] = "CF";
						controlDataTagNames[ControlDataKind.CG] = "CG";
						controlDataTagNames[ControlDataKind.CH] = "CH";
						controlDataTagNames[ControlDataKind.CI] = "CI";
						controlDataTagNames[ControlDataKind.CJ] = "CJ";
						controlDataTagNames[ControlDataKind.CK] = "CK";
						controlDataTagNames[ControlDataKind.CL] = "CL";
						controlDataTagNames[ControlDataKind.CM] = "CM";
						controlDataTagNames[ControlDataKind.DA] = "DA";
						controlDataTagNames[ControlDataKind.DB] = "DB";
						controlDataTagNames[ControlDataKind.DC] = "DC";
						controlDataTagNames[ControlDataKind.DD] = "DD";
						controlDataTagNames[ControlDataKind.DE] = "DE";
						controlDataTagNames[ControlDataKind.DF] = "DF";
						controlDataTagNames[ControlDataKind.DG] = "DG";
						controlDataTagNames[ControlDataKind.DJ] = "DJ";
						controlDataTagNames[ControlDataKind.DK] = "DK";
						controlDataTagNames[ControlDataKind.EA] = "EA";
						controlDataTagNames[ControlDataKind.EB] = "EB";
						controlDataTagNames[ControlDataKind.EC] = "EC";
						controlDataTagNames[ControlDataKind.ED] = "ED";
						controlDataTagNames[ControlDataKind.EE] = "EE";
						controlDataTagNames[ControlDataKind.EF] = "EF";
						controlDataTagNames[ControlDataKind.EG] = "EG";
						controlDataTagNames[ControlDataKind.EH] = "EH";
						controlDataTagNames[ControlDataKind.EI] = "EI";
						controlDataTagNames[ControlDataKind.EJ] = "EJ";
						controlDataTagNames[ControlDataKind.EK] = "EK";
						controlDataTagNames[ControlDataKind.FA] = "FA";
						controlDataTagNames[ControlDataKind.FB] = "FB";
						controlDataTagNames[ControlDataKind.FC] = "FC";
						controlDataTagNames[ControlDataKind.FE] = "FE";
						controlDataTagNames[ControlDataKind.FF] = "FF";
						controlDataTagNames[ControlDataKind.GB] = "GB";

						// Builds the reverse map from the forward entries. Every string above is
						// distinct, so each tag maps back to one kind, for example "BA" to
						// ControlDataKind.BA.
						foreach (var entry in controlDataTagNames) {
							tagNamesOfControlData[entry.Value] = entry.Key;
						}
					}
				}

				return controlDataTagNames;
			}
		}

		/// <summary>
		/// Reverse lookup from a tag string to a ControlDataKind. Reading ControlDataTagNames here
		/// forces the lazy fill, which also populates tagNamesOfControlData, before the reverse map
		/// is handed out.
		/// </summary>
		private static Dictionary<string, ControlDataKind> TagNamesOfControlData {
			get {
				if (ControlDataTagNames.Count > 0) {
					return tagNamesOfControlData;
				}

				// Reached only if the forward map is still empty after the fill step.
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Moves separation part numbers packed into form flags over to the form-piece-separation
		/// data, changing both arguments in place. If no occurrence has any bit under the
		/// part-number mask, it returns false and changes neither argument. Otherwise, each index
		/// with a non-zero part number loses those bits in loadedFormFlags and gains the number in
		/// newFormPieceSeparation at the same index, and the method returns true.
		/// </summary>
		private bool ConvertFormFlagsToFormPieceSeparation(NeedleDataFormFlags loadedFormFlags, NeedleDataFormPieceSeparation newFormPieceSeparation) {
			// This scan over Occurrences checks only the part-number mask. Flags without any such
			// bit skip the indexed loop below entirely.
			if (loadedFormFlags.Occurrences.All(f => (f & FormFlags.FormPieceSeparationPartNumber) == 0)) return false;

			// Reads the part number from bits 16 to 23. For (int)flags = 0x00030005, the shift
			// gives 3 and the byte cast keeps 3. Any bits above 23 are dropped by the cast.
			byte GetSeparationPartNumber(FormFlags flags) => (byte)((int)flags >> 16);

			for (int i = 0; i < loadedFormFlags.Length; i++) {
				// An index whose part number is 0 is left unchanged in both arguments.
				byte part_number = GetSeparationPartNumber(loadedFormFlags[i]);
				if (part_number > 0) {
					// Clears the bits under the part-number mask; the other flag bits stay as
					// loaded.
					loadedFormFlags[i] &= ~FormFlags.FormPieceSeparationPartNumber;
					// The entry is copied into a local, updated through ref by the encoder, and
					// stored back through the indexer setter. Without the write-back,
					// newFormPieceSeparation would not receive the part number.
					FormPieceSeparationFlags new_flags = newFormPieceSeparation[i];
					FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref new_flags, part_number);
					newFormPieceSeparation[i] = new_flags;
				}
			}

			return true;
		}
		#endregion
		#region Define Needle Data:
		
		/// <summary>
		/// Serializes this row into targetNode according to the schema's version for dataset091 and
		/// returns the node or null. Version -1 writes nothing and returns null. Version 17 writes
		/// attributes and children. Any other version throws VersionNotFoundException. Only the
		/// version 17 format is handled, so supporting another version means adding a branch here.
		/// </summary>
		public YElement Save(IStorageSchema schema, YElement targetNode) {
			int version = schema[StorageDataIdentifier.dataset091];
			// This check runs before any write, so targetNode stays untouched when the schema
			// reports -1 for this dataset.
			if (version == -1) {
				return null;
			}
			if (version == 17) {
				targetNode.SetAttributeValue("v", version);

				// The three numbering fields t0, t1 and t2 are always written. The attributes t3
				// to t7 and u0 that follow are written only when their field differs from its
				// default (false, 0, RowKind.Normal, JacWorkFlowYcKind.NoYcOperation, or no
				// knit-out infos). Their absence therefore means the field held that default at
				// save time.
				targetNode.SetAttributeValue("t0", rowNumber);
				targetNode.SetAttributeValue("t1", rowId);
				targetNode.SetAttributeValue("t2", visualRowNumber);

				if (this.IsDesignRow) {
					targetNode.SetAttributeValue("t3", this.IsDesignRow);
				}

				// Only the Key of the pair is saved, cast to int; a Key of 0 writes nothing.
				if (regionOrSinglePatternKey.Key != 0) {
					targetNode.SetAttributeValue("t4", (int)regionOrSinglePatternKey.Key);
				}

				if (rowKind != RowKind.Normal) {
					targetNode.SetAttributeValue("t5", rowKind);
				}

				if (jacWorkFlowYc != JacWorkFlowYcKind.NoYcOperation) {
					targetNode.SetAttributeValue("t6", jacWorkFlowYc);
				}
				
				if (isInsertedForStartInPendingForm) {
					targetNode.SetAttributeValue("t7", true);
				}

				// The property pattern skips both a null array and an empty one. Otherwise the
				// string produced by ToString(',') is stored as "u0".
				if (this.knitOutInfos is { Length: > 0 }) {
					targetNode.SetAttributeValue("u0", knitOutInfos.ToString(','));
				}

				// Control data children gather in a detached "n0" element. It is attached only if
				// something was added, so a row with no written control data has no "n0".
				YElement controlDataNode = new YElement("n0");
				
				// Adds one child per entry of usedControlData, in its enumeration order. The tags
				// chosen below are Save's own and differ from the names in ControlDataTagNames:
				// kind AB is saved as "a0" and AA as "d6".
				foreach (KeyValuePair<ControlDataKind, ControlDataBase> entry in usedControlData) {
	
					// This check runs before the kind switch, so any value implementing
					// IDefaultDummyControlData is saved as "d8X", whatever its kind, with the kind
					// passed to the value's own Save. "d8X" is a different tag from "d8", which DD
					// uses.
					if (entry.Value is IDefaultDummyControlData defaultDummyControlData) {
						var dummyNode = defaultDummyControlData.Save(schema, new YElement("d8X"), entry.Key);
						controlDataNode.Add(dummyNode);
						continue;
					}
					// Each case wraps the value's own Save output in a fresh element with a fixed
					// tag. A kind with no case here adds nothing and raises no error, unlike the
					// needle-data switch below.
					switch (entry.Key) {
						case ControlDataKind.AB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a0")));
							break;
						}
						case ControlDataKind.AC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a1")));
							break;
						}

						case ControlDataKind.AD: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a2")));
							break;
						}

						case ControlDataKind.AF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a3")));
							break;
						}

						case ControlDataKind.AG: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a4")));
							break;
						}

						case ControlDataKind.AH: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a5")));
							break;
						}

						case ControlDataKind.AI: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a6")));
							break;
						}

						case ControlDataKind.AJ: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a7")));
							break;
						}

						case ControlDataKind.AK: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a8")));
							break;
						}

						case ControlDataKind.BA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("a9")));
							break;
						}

						case ControlDataKind.BB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b0")));
							break;
						}

						case ControlDataKind.BC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b1")));
							break;
						}

						case ControlDataKind.BD: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b2")));
							break;
						}

						case ControlDataKind.BE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b3")));
							break;
						}

						case ControlDataKind.BF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b4")));
							break;
						}

						case ControlDataKind.BG: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b5")));
							break;
						}

						case ControlDataKind.BH: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b6")));
							break;
						}

						case ControlDataKind.BI: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b7")));
							break;
						}

						case ControlDataKind.BJ: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b8")));
							break;
						}

						case ControlDataKind.BK: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("b9")));
							break;
						}

						case ControlDataKind.CA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c0")));
							break;
						}

						case ControlDataKind.CM: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c1")));
							break;
						}

						case ControlDataKind.CL: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c2")));
							break;
						}

						case ControlDataKind.FE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c3")));
							break;
						}

						case ControlDataKind.CB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c4")));
							break;
						}

						case ControlDataKind.CC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c5")));
							break;
						}

						case ControlDataKind.CD: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c6")));
							break;
						}

						case ControlDataKind.CE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c7")));
							break;
						}

						case ControlDataKind.CF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c8")));
							break;
						}

						case ControlDataKind.CG: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("c9")));
							break;
						}

						case ControlDataKind.CH: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d0")));
							break;
						}

						case ControlDataKind.CI: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d1")));
							break;
						}

						case ControlDataKind.CJ: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d2")));
							break;
						}

						case ControlDataKind.CK: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d3")));
							break;
						}

						case ControlDataKind.DA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d4")));
							break;
						}

						case ControlDataKind.DB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d5")));
							break;
						}

						case ControlDataKind.AA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d6")));
							break;
						}

						case ControlDataKind.DC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d7")));
							break;
						}

						case ControlDataKind.DD: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d8")));
							break;
						}

						case ControlDataKind.DE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("d9")));
							break;
						}

						case ControlDataKind.DF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e0")));
							break;
						}

						case ControlDataKind.DG: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e1")));
							break;
						}

						case ControlDataKind.DJ: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e2")));
							break;
						}

						case ControlDataKind.DK: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e3")));
							break;
						}

						case ControlDataKind.EA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e4")));
							break;
						}

						case ControlDataKind.EB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e5")));
							break;
						}

						case ControlDataKind.EC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e6")));
							break;
						}

						case ControlDataKind.ED: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e7")));
							break;
						}

						case ControlDataKind.EE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e8")));
							break;
						}

						case ControlDataKind.EF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("e9")));
							break;
						}

						case ControlDataKind.EG: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k0")));
							break;
						}

						case ControlDataKind.EH: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k1")));
							break;
						}

						case ControlDataKind.EI: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k2")));
							break;
						}

						case ControlDataKind.EJ: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k3")));
							break;
						}

						case ControlDataKind.EK: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k4")));
							break;
						}

						case ControlDataKind.FA: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k5")));
							break;
						}

						// Here continue applies to the foreach, so a Repeater entry gets no child
						// unless the dummy check above already saved it.
						case ControlDataKind.Repeater: {
							continue;
						}

						case ControlDataKind.FB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k6")));
							break;
						}

						case ControlDataKind.FC: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k7")));
							break;
						}
						
						case ControlDataKind.FF: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("k9")));
							break;
						}	

						case ControlDataKind.GB: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m0")));
							break;
						}
						
						// Tags from "m1" on go to kinds that have no entry in ControlDataTagNames
						// (AE, DH, DI, DL, FD). These kinds are still saved, because Save does not
						// consult that map.
						case ControlDataKind.AE: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m1")));
							break;
						}

						case ControlDataKind.DH: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m2")));
							break;
						}
						
						case ControlDataKind.DI: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m3")));
							break;
						}

						case ControlDataKind.DL: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m4")));
							break;
						}

						case ControlDataKind.FD: {
							controlDataNode.Add(entry.Value.Save(schema, new YElement("m5")));
							break;
						}						
					}
				}

				if (controlDataNode.HasElements) {
					targetNode.Add(controlDataNode);
				}

				// Unlike "n0", the "n1" element is added to targetNode even when it stays empty,
				// so every version 17 node carries it.
				YElement needleDataNode = new YElement("n1");
				
				foreach (KeyValuePair<NeedleDataKind, NeedleDataBase> entry in usedNeedleData) {

					// Stays unassigned only on paths that continue or throw, so it always holds a
					// tag when the Add after the switch runs.
					string saveTagName;
					// Some tags here repeat ones used under "n0", such as "k0", "m0" and "c0".
					// Only the parent element tells them apart.
					switch (entry.Key) {	
						case NeedleDataKind.MachineNumber: {
							saveTagName = "k0";
							break;
						}
						case NeedleDataKind.FormFlags: {
							saveTagName = "k1";
							break;
						}

						case NeedleDataKind.NCountInYarnFeedNo: {
							saveTagName = "k2";
							break;
						}

						case NeedleDataKind.CarrierSequence: {
							saveTagName = "k3";
							break;
						}

						case NeedleDataKind.NextCarrierInNeedleStep: {
							saveTagName = "k4";
							break;
						}

						case NeedleDataKind.NCountInCarrierSequence: {
							saveTagName = "k5";
							break;
						}

						case NeedleDataKind.CarrierGangsters: {
							saveTagName = "k6";
							break;
						}

						case NeedleDataKind.PullDownCarrierOver2: {
							saveTagName = "k7";
							break;
						}

						case NeedleDataKind.JacquardKnitData: {
							saveTagName = "k8";
							break;
						}

						case NeedleDataKind.NextCarrierNoKnitting: {
							saveTagName = "k9";
							break;
						}

						case NeedleDataKind.JacquardKnitDataBackSide: {
							saveTagName = "m0";
							break;
						}

						case NeedleDataKind.NCountInCarrierSequenceBackSide: {
							saveTagName = "m1";
							break;
						}

						case NeedleDataKind.CarrierSequenceBackSide: {
							saveTagName = "m2";
							break;
						}

						case NeedleDataKind.NextCarrierInNeedleStepBackSide: {
							saveTagName = "m3";
							break;
						}

						case NeedleDataKind.CarrierGangstersBackSide: {
							saveTagName = "m4";
							break;
						}

						case NeedleDataKind.PullDownCarrierOver2BackSide: {
							saveTagName = "m5";
							break;
						}

						case NeedleDataKind.NobinKnitData: {
							saveTagName = "m6";
							break;
						}

						case NeedleDataKind.NobinKnitDataBackSide: {
							saveTagName = "m7";
							break;
						}

						case NeedleDataKind.NobinAndIntarsiaColor: {
							saveTagName = "m9";
							break;
						}

						case NeedleDataKind.WaitFactor1: {
							saveTagName = "p0";
							break;
						}

						case NeedleDataKind.WaitFactor2: {
							saveTagName = "p1";
							break;
						}

						case NeedleDataKind.WaitFactor3: {
							saveTagName = "p2";
							break;
						}

						case NeedleDataKind.WaitFactor4: {
							saveTagName = "p3";
							break;
						}

						case NeedleDataKind.WaitFactor5: {
							saveTagName = "p4";
							break;
						}

						case NeedleDataKind.WaitFactor6: {
							saveTagName = "p5";
							break;
						}

						case NeedleDataKind.WaitFactor7: {
							saveTagName = "p6";
							break;
						}

						case NeedleDataKind.WaitFactor8: {
							saveTagName = "p7";
							break;
						}

						case NeedleDataKind.TensionFactors: {
							saveTagName = "p9";
							break;
						}

						case NeedleDataKind.ColorAlarm: {
							saveTagName = "q0";
							break;
						}

						case NeedleDataKind.KnitInAndOutFlags: {
							saveTagName = "q1";
							break;
						}

						case NeedleDataKind.WaitFactor1BackSide: {
							saveTagName = "q2";
							break;
						}

						case NeedleDataKind.WaitFactor2BackSide: {
							saveTagName = "q3";
							break;
						}

						case NeedleDataKind.WaitFactor3BackSide: {
							saveTagName = "q4";
							break;
						}

						case NeedleDataKind.WaitFactor4BackSide: {
							saveTagName = "q5";
							break;
						}

						case NeedleDataKind.WaitFactor5BackSide: {
							saveTagName = "q6";
							break;
						}

						case NeedleDataKind.WaitFactor6BackSide: {
							saveTagName = "q7";
							break;
						}

						case NeedleDataKind.WaitFactor7BackSide: {
							saveTagName = "q8";
							break;
						}

						case NeedleDataKind.WaitFactor8BackSide: {
							saveTagName = "q9";
							break;
						}

						case NeedleDataKind.FormPieceSeparation: {
							saveTagName = "u2";
							break;
						}

						case NeedleDataKind.NextCarrierClamping: {
							saveTagName = "u3";
							break;
						}

						case NeedleDataKind.NextCarrierOpen: {
							saveTagName = "u4";
							break;
						}

						case NeedleDataKind.TensionFactors2: {
							saveTagName = "u5";
							break;
						}

						case NeedleDataKind.StitchRect: {
							saveTagName = "u6";
							break;
						}

						case NeedleDataKind.RibGrip: {
							saveTagName = "u7";
							break;
						}

						case NeedleDataKind.IndividualCarrierThreadingFactors: {
							saveTagName = "u8";
							break;
						}

						case NeedleDataKind.IndividualCarrierThreadingFactorsBackSide: {
							saveTagName = "u9";
							break;
						}

						case NeedleDataKind.AutoSorter: {
							saveTagName = "c0";
							break;
						}

						case NeedleDataKind.NobinLengthPoolId: {
							saveTagName = "c2";
							break;
						}

						// These backside kinds have no tag. The continue skips them in the
						// foreach, so their data is not written to the node.
						case NeedleDataKind.NCountInYarnFeedNoBackSide:
						case NeedleDataKind.NextCarrierNoKnittingBackSide:
						case NeedleDataKind.ColorAlarmBackSide:
						case NeedleDataKind.KnitInAndOutFlagsBackSide:
						case NeedleDataKind.NobinAndIntarsiaColorBackSide:
						case NeedleDataKind.FormPieceSeparationBackSide:
						case NeedleDataKind.StitchRectBackSide:
						case NeedleDataKind.RibGripBackSide:
						case NeedleDataKind.AutoSorterBackSide: {
							continue;
						}
						// A NeedleDataKind with no case above makes Save throw. By then targetNode
						// already holds its attributes and any "n0" child, but not "n1".
						default: {
							throw new NotImplementedException();
						}						
					}
					// Each needle data value is serialized to an LZ4-compressed stream, and the
					// Base64 text of that stream becomes the element's content, so binary data
					// fits in element text.
					needleDataNode.Add(new YElement(saveTagName, Convert.ToBase64String(entry.Value.ToStream(CompressionKind.Lz4))));
				}
				
				targetNode.Add(needleDataNode);
			} else {
				// The message is the runtime type's full name, a colon and the unmatched version.
				// Version 16 ends the message with ": 16".
				throw new VersionNotFoundException(GetType().FullName + ": " + version);
			}
			// The version 17 branch always sets "v" and t0 to t2, so the null result applies only
			// if the node ends up with no attributes.
			return targetNode.HasAttributes ? targetNode : null;
		}

		#endregion
	}
}
