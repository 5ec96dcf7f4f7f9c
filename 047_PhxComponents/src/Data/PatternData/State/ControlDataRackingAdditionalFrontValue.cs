/*
 * Holds a racking additional front value as a signed byte, hidden behind the inherited isAuto and
 * isTransparent flags. Value reports null while either flag is set, and SetValue stores a number
 * and clears both flags. Save writes the number as attribute c0 under storage version 1 only when
 * no flag is set, and Load reads it back together with the flags. Parse takes the number from
 * text, and IsEqual compares it after the base check. Edits go through GetWriteable, which returns
 * a clone when undo is enabled.
 */
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State {
   internal class ControlDataRackingAdditionalFrontValue: ControlDataBase, IControlDataRackingAdditionalFrontValue, IControlDataRackingAdditionalFrontValueRw {
      #region Fields

      /// <summary>
      /// The value ranges from -128 to 127. An instance from the parameterless constructor holds 0.
      /// </summary>
      private sbyte value;
      #endregion Fields

      #region Constructors and Destructors

      public ControlDataRackingAdditionalFrontValue() {
      }

      public ControlDataRackingAdditionalFrontValue(sbyte value)
            : base(false) {
         this.value = value;
      }

      #endregion Constructors and Destructors

      #region Properties

      /// <summary>
      /// With IsUndoAbility set, a PhxClone copy is returned so that edits leave the original
      /// intact; otherwise this instance is returned.
      /// </summary>
      public IControlDataRackingAdditionalFrontValueRw GetWriteable() {
         if(this.IsUndoAbility) {
            return (IControlDataRackingAdditionalFrontValueRw)this.PhxClone();
         }

         return this;
      }

      public override ControlDataKind Kind {
         get {
            return ControlDataKind.RackingAdditionalFrontValue;
         }
      }

      #endregion
      #region Methods

      public override void Reset() {
         // Reset does not touch the flags, so an entry marked auto still reports null afterwards.
         this.value = 0;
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
         // For example, with value 5 and isTransparent set, SetValue(5) still passes the check and
         // clears the flag, making Value report 5.
         if(this.value != newValue  ||  this.isAuto  ||  this.isTransparent) {
            this.value = newValue;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      // ******************************************************************************
      public override YElement Save(IStorageSchema schema, YElement targetNode) {
         // dataset121 selects the format: -1 yields null, 1 is written below, and anything else
         // throws.
         int version = schema[StorageDataIdentifier.dataset121];
         switch(version) {
            case -1: {
               return null;
            }
            case 1: {
               base.Save(version, targetNode);

               // A value of 0 is still written when no flag is set.
               if(!this.isAuto  &&  !this.isTransparent) {
                  targetNode.SetAttributeValue("c0", this.value);
               }
               break;
            }
            default: {
               throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }
         }

         // The node is returned only if it holds content beyond the V attribute.
         return targetNode.HasElementsOrAttributesExceptV  ?  targetNode  :  null;
      }

      // ******************************************************************************
      public override bool Load(YElement node) {
         // A version of -1 is a fatal WrongNode error returning false; all other paths return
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
                        // The number is read directly into the field. A failure adds a non-fatal
                        // error and loading continues with the next attribute.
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
               // An unknown version is recorded as a non-fatal error, and the value and flags stay
               // as they were.
               AddError(node.Name.LocalName , "VersionAttribute" , FileReport.ErrorType.InvalidValue , isFatal : false);
               break;
            }
         }
         return true;
      }
      #endregion
      #region Methods

      public override bool Parse(string text) {
         // sbyte.TryParse rejects text outside -128 to 127, such as 200, and then sets the value
         // to 0. The flags are untouched.
         return sbyte.TryParse(text , out this.value);
      }
      #endregion

      #region Methods

      // ******************************************************************************
      internal override bool IsEqual(ControlDataBase other) {
         // BaseIsEqual decides unless it returns CheckForDetails; then the byte values are
         // compared.
         CompareResult result = BaseIsEqual(this, other);
         if(result != CompareResult.CheckForDetails) {
            return result == CompareResult.Equal;
         }
         ControlDataRackingAdditionalFrontValue o = (ControlDataRackingAdditionalFrontValue)other;
         return this.value == o.value;
      }
      #endregion
   }
}
