/*
 * Holds a racking additional rear value as a signed byte, together with a racking relation and a
 * racking max setting. All three are hidden behind the inherited isAuto and isTransparent flags,
 * and each property reports null while either flag is set. Save, Load, Parse and IsEqual handle
 * only the byte: Save writes it as attribute c0 under version 1, and Load reads it back with the
 * flags. The relation and max are changed only through their own setters or by Reset.
 */
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State {
   internal class ControlDataRackingAdditionalRearValue: ControlDataBase, IControlDataRackingAdditionalRearValue, IControlDataRackingAdditionalRearValueRw {
      #region Fields

      private sbyte value;
      /// <summary>
      /// Relation and max are held in memory only, because Save, Load and IsEqual use the byte
      /// value alone.
      /// </summary>
      private RackingRelation rackingRelationInstruction;
      private RackingMax rackingMaxInstruction;
      #endregion Fields

      #region Constructors and Destructors

      /// <summary>
      /// This constructor does not call Reset, so relation and max start at their enums' zero
      /// values until Reset assigns Absolute and Max1.
      /// </summary>
      public ControlDataRackingAdditionalRearValue() {
      }

      public ControlDataRackingAdditionalRearValue(sbyte value)
            : base(false) {
         this.value = value;
      }

      #endregion Constructors and Destructors

      #region Properties

      public IControlDataRackingAdditionalRearValueRw GetWriteable() {
         if(this.IsUndoAbility) {
            return (IControlDataRackingAdditionalRearValueRw)this.PhxClone();
         }

         return this;
      }

      public override ControlDataKind Kind {
         get {
            return ControlDataKind.RackingAdditionalRearValue;
         }
      }

      #endregion
      #region Methods

      /// <summary>
      /// Reset restores all three fields but leaves isAuto and isTransparent as they are.
      /// </summary>
      public override void Reset() {
         this.value = 0;
         this.rackingRelationInstruction = RackingRelation.Absolute;
         this.rackingMaxInstruction = RackingMax.Max1;
      }

      #endregion

      #region Properties

      public sbyte? Value {
         get {
            return (this.isAuto || this.isTransparent) ? null : (sbyte?)this.value;
         }
      }

      #endregion
      #region Methods
      public void SetValue(sbyte newValue) {
         // The write runs unless the value is unchanged and no flag is set, so SetValue(current)
         // while isAuto is true still clears isAuto.
         if(this.value != newValue  ||  this.isAuto  ||  this.isTransparent) {
            this.value = newValue;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      #endregion

      #region Properties

      public RackingMax? RackingMaxInstruction {
         get {
            return (this.isAuto || this.isTransparent) ? null : (RackingMax?)this.rackingMaxInstruction;
         }
      }

      #endregion
      #region Methods

      public void SetRackingMaxInstruction(RackingMax newValue) {
         // Only the stored max is compared here. Passing the current max while a flag is set
         // changes nothing, and the property keeps reporting null.
         if(this.rackingMaxInstruction != newValue) {
            this.rackingMaxInstruction = newValue;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      #endregion

      #region Properties

      public RackingRelation? RackingRelationInstruction {
         get {
            return (this.isAuto || this.isTransparent) ? null : (RackingRelation?)this.rackingRelationInstruction;
         }
      }

      #endregion
      #region Methods
      public void SetRackingRelationInstruction(RackingRelation newValue) {
         // The same rule as for max applies: a different relation clears both flags, and an equal
         // one leaves everything unchanged.
         if(this.rackingRelationInstruction != newValue) {
            this.rackingRelationInstruction = newValue;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      // ******************************************************************************
      public override YElement Save(IStorageSchema schema, YElement targetNode) {
         // dataset123 selects the format: -1 yields null, 1 is written below, and any other number
         // throws.
         int version = schema[StorageDataIdentifier.dataset123];
         switch(version) {
            case -1: {
               return null;
            }
            case 1: {
               base.Save(version, targetNode);

               // Only the byte is written; the relation and max are not written in either case.
               if(!this.isAuto  &&  !this.isTransparent) {
                  targetNode.SetAttributeValue("c0", this.value);
               }
               break;
            }
            default: {
               throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }
         }

         // The node is returned only if it holds content beyond the V attribute; otherwise the
         // result is null.
         return targetNode.HasElementsOrAttributesExceptV  ?  targetNode  :  null;
      }

      // ******************************************************************************
      public override bool Load(YElement node) {
         // A version of -1 is a fatal WrongNode error returning false; every other path returns
         // true.
         int version = node.VersionAttribute();

         switch(version) {
            case -1: {
               AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal : true);
               return false;
            }

            case 1: {
               for(XmlKind a = node.AttribIteratorXmlKindFirst(); (int)a != (int)XmlKind.Unknown; a = node.AttribIteratorXmlKindNext()) {
                  switch(a) {
                     case XmlKind.Access:
                     case XmlKind.And:
                     case XmlKind.Case:
                     case XmlKind.Comma:
                     case XmlKind.Else:
                     case XmlKind.ElseIf:
                     case XmlKind.If:
                     case XmlKind.Not:
                     case XmlKind.Or:
                     case XmlKind.TestLoopEnd: {
                        break;
                     }
                     case XmlKind.Value: {
                        // The number is read straight into the field, and a failure adds a
                        // non-fatal error.
                        if(!node.AttribIteratorValue(out this.value)) {
                           AddError(node.Name.LocalName , a , FileReport.ErrorType.InvalidValue , isFatal : false);
                        }
                        break;
                     }
                     case XmlKind.IsAuto: {
                        if(!node.AttribIteratorValue(out this.isAuto)) {
                           AddError(node.Name.LocalName , node.Name.LocalName , FileReport.ErrorType.InvalidValue , isFatal : false);
                        }
                        break;
                     }
                     case XmlKind.IsTransparent: {
                        if(!node.AttribIteratorValue(out this.isTransparent)) {
                           AddError(node.Name.LocalName , node.Name.LocalName , FileReport.ErrorType.InvalidValue , isFatal : false);
                        }
                        break;
                     }
                     default: {
                        AddWarning(node.Name.LocalName , a , FileReport.WarningType.ValueIgnored);
                        break;
                     }
                  }
               }
               break;
            }

            default: {
               // An unknown version adds a non-fatal error and leaves all fields and flags
               // unchanged.
               AddError(node.Name.LocalName , "VersionAttribute" , FileReport.ErrorType.InvalidValue , isFatal : false);
               break;
            }
         }
         return true;
      }
      #endregion
      #region Methods

      public override bool Parse(string text) {
         // Text outside -128 to 127 fails and sets the value to 0. Relation, max and the flags are
         // untouched.
         return sbyte.TryParse(text, out this.value);
      }
      #endregion

      #region Methods

      // ******************************************************************************
      internal override bool IsEqual(ControlDataBase other) {
         CompareResult result = BaseIsEqual(this, other);
         if(result != CompareResult.CheckForDetails) {
            return result == CompareResult.Equal;
         }
         ControlDataRackingAdditionalRearValue o = (ControlDataRackingAdditionalRearValue)other;
         // Only the byte value takes part, so two entries that differ only in relation or max
         // compare equal.
         return this.value == o.value;
      }
      #endregion
   }
}
