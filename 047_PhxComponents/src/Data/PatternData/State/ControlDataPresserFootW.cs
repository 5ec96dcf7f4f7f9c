/*
 * Stores a presser foot W setting made of a foot type and a system side, both hidden behind the
 * inherited isAuto and isTransparent flags. While either flag is set, both properties report null
 * and Save writes neither attribute. Each setter stores its own field and clears both flags, so
 * setting only the type also makes the stored side visible. Load accepts storage versions 1 to 5,
 * and versions 3 and 4 map the spellings Type10A and Type10B onto Type10. Save writes version 4
 * with the Type10A spelling or version 5 with the plain enum name.
 */
using System;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State {
   /// <summary>
   ///   Presserfoot W instruction.
   /// </summary>
   internal class ControlDataPresserFootW: ControlDataBase, IControlDataPresserFootW, IControlDataPresserFootWRw {
      #region Fields

      /// <summary>
      /// Both fields are kept while a flag hides them, and IsEqual compares them regardless of the
      /// flags.
      /// </summary>
      private PresserFootTypeKind presserFootTypeKind;
      private PresserFootSystemSide systemSide;
      #endregion Fields

      #region Constructors and Destructors
      /// <summary>
      /// Calling Reset means a new entry starts with type kind 0 and side Front.
      /// </summary>
      public ControlDataPresserFootW() {
         this.Reset();
      }

      #endregion Constructors and Destructors

      #region Properties

      /// <summary>
      /// With IsUndoAbility set this returns a PhxClone copy so the original stays intact for undo;
      /// otherwise it returns this instance. Callers must edit through the result.
      /// </summary>
      public IControlDataPresserFootWRw GetWriteable() {
         if(this.IsUndoAbility) {
            return (IControlDataPresserFootWRw)this.PhxClone();
         }

         return this;
      }

      public override ControlDataKind Kind {
         get {
            return ControlDataKind.PresserFootW;
         }
      }

      #endregion
      #region Methods

      public override void Reset() {
         // Zero is the enum's underlying default, whether or not a named member has that value.
         this.presserFootTypeKind = 0;
         this.systemSide = PresserFootSystemSide.Front;
      }

      #endregion

      #region Properties

      public PresserFootTypeKind? PresserFootType {
         get {
            return (this.isAuto || this.isTransparent) ? null : (PresserFootTypeKind?)this.presserFootTypeKind;
         }
      }

      #endregion
      #region Methods

      public void SetPresserFootType(PresserFootTypeKind value) {
         // The setter runs unless the type is unchanged and no flag is set, so passing the current
         // type while isAuto is true still clears isAuto.
         if(this.presserFootTypeKind != value  ||  this.isAuto  ||  this.isTransparent) {
            this.presserFootTypeKind = value;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      #endregion

      #region Properties

      public PresserFootSystemSide? SystemSide {
         get {
            return (this.isAuto || this.isTransparent) ? null : (PresserFootSystemSide?)this.systemSide;
         }
      }

      #endregion
      #region Methods
      public void SetSystemSide(PresserFootSystemSide value) {
         // The same rule applies to the side: an equal value still clears a set flag, which makes
         // both type and side visible again.
         if(this.systemSide != value  ||  this.isAuto  ||  this.isTransparent) {
            this.systemSide = value;
            this.isAuto = false;
            this.isTransparent = false;
         }
      }

      // ******************************************************************************
      public override YElement Save(IStorageSchema schema, YElement targetNode) {
         // dataset120 selects version 4 or 5; -1 yields null and any other number throws.
         int version = schema[StorageDataIdentifier.dataset120];
         switch(version) {
            case -1: {
               return null;
            }
            case 4: {
               base.Save(version, targetNode);

               // In version 4, Type10 is written as the text Type10A, which the version 3/4 reader
               // maps back to Type10. Every other type is written as its enum value, and the side
               // follows unchanged.
               if(!this.isAuto  &&  !this.isTransparent) {
                  // to save the previous format
                  targetNode.SetAttributeValue("c1", this.presserFootTypeKind == PresserFootTypeKind.Type10  ?  "Type10A"  :  (object)this.presserFootTypeKind);
                  targetNode.SetAttributeValue("c2", this.systemSide);
               }
               break;
            }
            case 5: {
               base.Save(version, targetNode);

               if(!this.isAuto  &&  !this.isTransparent) {
                  // Version 5 writes Type10 under its own enum name.
                  targetNode.SetAttributeValue("c1", this.presserFootTypeKind);
                  targetNode.SetAttributeValue("c2", this.systemSide);
               }
               break;
            }
            default: {
               throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }
         }

         // The node is returned only if it has content beyond the V attribute; otherwise the
         // result is null.
         return targetNode.HasElementsOrAttributesExceptV  ?  targetNode  :  null;
      }

      // ******************************************************************************
      public override bool Load(YElement node) {
         // A version of -1 is fatal and returns false; every other path returns true even after
         // non-fatal errors.
         int version = node.VersionAttribute();
         switch(version) {
            case -1: {
               AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, isFatal : true);
               return false;
            }

            // Versions 3 and 4 share one reader. The attribute loop skips the listed keyword kinds
            // and reports unknown kinds as ignored.
            case 3:
            case 4: {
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
                     case XmlKind.SystemSide: {
                        if(!node.AttribIteratorValue(out string attribValue)  ||
                              !Enum.TryParse(attribValue , out this.systemSide)) {
                           AddError(node.Name.LocalName , a , FileReport.ErrorType.InvalidValue , isFatal : false);
                        }
                        break;
                     }
                     case XmlKind.PresserFootType: {
                        if(!node.AttribIteratorValue(out string attribValue)  ||
                              !Enum.TryParse(attribValue , out this.presserFootTypeKind)) {
                           // For example, Type10B fails the first parse, is renamed to Type10 and
                           // parses. Text such as Foo fails both parses and adds one error.
                           if(attribValue == "Type10A"  ||  attribValue == "Type10B") {
                              attribValue = "Type10";
                           }
                           // Any first failure leads to this second parse, and a failed parse
                           // leaves the field at the enum default.
                           if(!Enum.TryParse(attribValue , out this.presserFootTypeKind)) {
                              AddError(node.Name.LocalName , a , FileReport.ErrorType.InvalidValue , isFatal : false);
                           }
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

            // In version 5 the aliases are not mapped, so Type10A or Type10B fail both parses here
            // and are reported invalid.
            case 5: {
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
                     case XmlKind.PresserFootType: {
                        if((node.AttribIteratorValue(out string attribValue) &&
                                   Enum.TryParse(attribValue , out this.presserFootTypeKind))  ||
                              Enum.TryParse(attribValue , out this.presserFootTypeKind)) {
                        } else {
                           AddError(node.Name.LocalName , a , FileReport.ErrorType.InvalidValue , isFatal : false);
                        }
                        break;
                     }
                     case XmlKind.SystemSide: {
                        if(!node.AttribIteratorValue(out string attribValue)  ||
                              !Enum.TryParse(attribValue , out this.systemSide)) {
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

            // Versions 1 and 2 are accepted without reading any attribute. Type, side and flags
            // keep the values the object already held, which for a new instance are Reset's
            // defaults.
            case 1: {
               break;
            }

            case 2: {
               break;
            }

            // An unknown version is logged as a non-fatal error, and no attributes are read.
            default: {
               AddError(node.Name.LocalName , "VersionAttribute" , FileReport.ErrorType.InvalidValue , isFatal : false);
               break;
            }
         }
         return true;
      }
      #endregion
      #region Methods

      /// <summary>
      /// Only the foot type is parsed; the side and both flags are left unchanged. On failure the
      /// type becomes the enum default.
      /// </summary>
      public override bool Parse(string text) {
         return Enum.TryParse(text, out this.presserFootTypeKind);
      }
      #endregion

      #region Methods

      // ******************************************************************************
      internal override bool IsEqual(ControlDataBase other) {
         // Once the base comparison asks for details, both type and side must match.
         CompareResult result = BaseIsEqual(this, other);
         if(result != CompareResult.CheckForDetails) {
            return result == CompareResult.Equal;
         }
         ControlDataPresserFootW o = (ControlDataPresserFootW)other;
         return this.presserFootTypeKind == o.presserFootTypeKind  &&  this.systemSide == o.systemSide;
      }
      #endregion
   }
}
