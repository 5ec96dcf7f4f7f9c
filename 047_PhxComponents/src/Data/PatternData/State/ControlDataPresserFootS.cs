/*
 * Holds one presser foot S instruction as a control data entry, hidden behind the inherited isAuto
 * and isTransparent flags. While either flag is set, the property reports null and Save writes no
 * value attribute, and the setter stores a concrete instruction and clears both flags. Save and
 * Load move the instruction to and from a YElement under a schema-chosen version, Parse reads it
 * from text, and IsEqual compares it after the base check.
 */
using System;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State {
   /// <summary>
   ///   Presserfoot S instruction.
   /// </summary>
   internal class ControlDataPresserFootS: ControlDataBase, IControlDataPresserFootS, IControlDataPresserFootSRw {
      #region Fields

      /// <summary>
      /// The value is kept in memory while a flag hides it, and IsEqual compares it even then.
      /// </summary>
      private PresserFootS presserFootInstruction;
      #endregion Fields

      #region Constructors and Destructors

      public ControlDataPresserFootS() {
      }

      public ControlDataPresserFootS(PresserFootS presserFootInstruction)
            : base(false) {
         this.presserFootInstruction = presserFootInstruction;
      }

      #endregion Constructors and Destructors

      #region Properties

      /// <summary>
      /// With IsUndoAbility set this returns a PhxClone copy, so the original stays untouched for
      /// undo; otherwise it returns this instance. Callers must write through the returned
      /// reference.
      /// </summary>
      public IControlDataPresserFootSRw GetWriteable() {
         if(this.IsUndoAbility) {
            return (IControlDataPresserFootSRw)this.PhxClone();
         }

         return this;
      }

      public override ControlDataKind Kind {
         get {
            return ControlDataKind.PresserFootS;
         }
      }

      #endregion
      #region Methods

      /// <summary>
      /// The body has no statements, so Reset leaves the stored instruction as it is.
      /// </summary>
      public override void Reset() {
         // this.presserFootInstruction = PresserFootS.Disabled; (other version: PresserFootS holds no "nothing" value)
      }

      #endregion

      #region Properties

      public PresserFootS? PresserFootInstruction {
         get {
            return (this.isAuto || this.isTransparent) ? null : (PresserFootS?)this.presserFootInstruction;
         }
      }

      #endregion
      #region Methods

      public void SetPresserFootInstruction(PresserFootS value) {
         // The write is skipped only when the value is unchanged and neither flag is set. For
         // example, with isAuto true and the same value passed, it still runs and clears isAuto.
         if(this.presserFootInstruction != value  ||  this.isAuto  ||  this.isTransparent) {
            this.presserFootInstruction = value;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      // ******************************************************************************
      public override YElement Save(IStorageSchema schema, YElement targetNode) {
         // The schema picks the format: -1 means the entry is not stored and yields null, 1 is
         // written below, and any other number throws.
         int version = schema[StorageDataIdentifier.dataset298];
         switch(version) {
            case -1: {
               return null;
            }
            case 1: {
               base.Save(version, targetNode);

               if(!this.isAuto  &&  !this.isTransparent) {
                  targetNode.SetAttributeValue("c0", this.presserFootInstruction);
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
         // A version of -1 is a fatal WrongNode error and returns false. Every other case returns
         // true, with problems reported as non-fatal errors or warnings.
         int version = node.VersionAttribute();

         switch(version) {
            case -1: {
               AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal : true);
               return false;
            }

            case 1: {
               // The loop walks the attributes as XmlKind values until Unknown. The listed keyword
               // kinds are skipped quietly, and unhandled kinds are reported as ignored.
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
                        // When a value is read but TryParse rejects it, the field is set to the
                        // enum default as well as an error being added. Numeric text is accepted
                        // by Enum.TryParse.
                        if(!node.AttribIteratorValue(out string attribValue)  ||  !Enum.TryParse(attribValue , out presserFootInstruction)) {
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
               AddError(node.Name.LocalName , "VersionAttribute" , FileReport.ErrorType.InvalidValue , isFatal : false);
               break;
            }
         }
         return true;
      }
      #endregion
      #region Methods

      public override bool Parse(string text) {
         // This sets the instruction without touching isAuto or isTransparent. On failure the
         // field becomes the enum default.
         return Enum.TryParse(text , out this.presserFootInstruction);
      }
      #endregion

      #region Methods

      // ******************************************************************************
      internal override bool IsEqual(ControlDataBase other) {
         // BaseIsEqual settles the result unless it returns CheckForDetails; only then is other
         // cast and the instruction compared.
         CompareResult result = BaseIsEqual(this, other);
         if(result != CompareResult.CheckForDetails) {
            return result == CompareResult.Equal;
         }
         ControlDataPresserFootS o = (ControlDataPresserFootS)other;
         return this.presserFootInstruction == o.presserFootInstruction;
      }
      #endregion
   }
}
