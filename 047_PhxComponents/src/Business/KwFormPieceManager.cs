/*
 * Manages the form pieces of one pattern: entries in TableFormPiece and the border color entries
 * in TableFormBorderColor that point to them through FormPieceKey. Creating and renaming both go
 * through IsNameValidAndUnused, and new pieces take the lowest free key from CreateNewKey.
 * Duplicating, combining and removing keep the border color rows in step with their piece, either
 * copying them, re-pointing them or deleting them. Failures are reported as false or Key16.Empty
 * rather than exceptions, and each check runs before anything is changed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Business
{
    internal class KwFormPieceManager : IKwFormPieceManager
    {
        /// <summary>
        /// Names are compared case-sensitively against every existing piece, so "Top" and "top" may
        /// coexist; an empty name is rejected only after the scan.
        /// </summary>
        public bool IsNameValidAndUnused(ISinglePatternData singlePattern, string nameToCheck)
        {
            foreach (ITableItemRefFormPiece eachExistingFormPiece in singlePattern.TableFormPiece)
            {
                if (eachExistingFormPiece.Name.Equals(nameToCheck))
                {
                    return false;
                }
            }

            if (nameToCheck.Length < 1)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// The new piece gets only its name and caFormPiece; no border color rows are created for
        /// it.
        /// </summary>
        public Key16 CreateNewFormPiece(ISinglePatternData singlePattern, string nameForNewformPiece, byte caFormPiece)
        {
            if(!IsNameValidAndUnused(singlePattern, nameForNewformPiece))
            {
                return Key16.Empty;
            }

            Key16 newKeyOfFormPiece = CreateNewKey(singlePattern);

            if(newKeyOfFormPiece.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            ITableItemRefFormPiece newFormPiece = singlePattern.TableFormPiece.CreateItem(newKeyOfFormPiece);
            newFormPiece.Name = nameForNewformPiece;
            newFormPiece.CaFormPiece = caFormPiece;

            return newKeyOfFormPiece;
        }

        public Key16 DuplicateFormPiece(ISinglePatternData singlePattern, Key16 keyOfformPieceToDuplicate)
        {
           if(!singlePattern.TableFormPiece.ContainsKey(keyOfformPieceToDuplicate))
           {
                return Key16.Empty;
           }

           
           // The copy's name is "copy of " plus the source name, so duplicating the same piece a
           // second time fails while "copy of X" still exists; caFormPiece is not copied but set
           // to 0.
           Key16 newFormPieceKey = CreateNewFormPiece(singlePattern, "copy of " + singlePattern.TableFormPiece[keyOfformPieceToDuplicate].Name, 0);

            if (newFormPieceKey.Key == Key16.Empty.Key)
            {
                return Key16.Empty;
            }

            // doing this to prevent enumeration error
            System.Collections.Generic.List<Key16> borderColorTableKeyListForNewFormPiece = new System.Collections.Generic.List<Key16>();

            foreach (var eachFormBorderColor in singlePattern.TableFormBorderColor)
            {
                if(eachFormBorderColor.FormPieceKey.Key == keyOfformPieceToDuplicate.Key)
                {
                    borderColorTableKeyListForNewFormPiece.Add(eachFormBorderColor.Key);
                }
            }

            foreach (Key16 eachKeyOfBorderColorForNewFormPiece in borderColorTableKeyListForNewFormPiece)
            {
                // Each copied row gets its own free key, and its FormPieceKey is then re-pointed
                // so the copy belongs to the new piece and not the source.
                Key16 newBorderColorTableKey = singlePattern.TableFormBorderColor.GetNextFreeKey();

                _ = singlePattern.TableFormBorderColor.CreateItem(newBorderColorTableKey);
                singlePattern.TableFormBorderColor[eachKeyOfBorderColorForNewFormPiece].CopyTo(singlePattern.TableFormBorderColor[newBorderColorTableKey], false);

                singlePattern.TableFormBorderColor[newBorderColorTableKey].FormPieceKey = newFormPieceKey;
            }

            return newFormPieceKey;
        }

        public bool CombineFormPieces(ISinglePatternData singlePattern, Key16 keyOfformPieceToKeep, Key16 keyOfformPieceToAdd)
        {
            if(!singlePattern.TableFormPiece.ContainsKey(keyOfformPieceToKeep) || !singlePattern.TableFormPiece.ContainsKey(keyOfformPieceToAdd) || keyOfformPieceToKeep.Key == keyOfformPieceToAdd.Key)
            {
                return false;
            }

            // Only the FormPieceKey of existing rows is changed here, so no rows are added or
            // removed during this enumeration.
            foreach(var eachFormBorderColor in singlePattern.TableFormBorderColor)
            {
                if (eachFormBorderColor.FormPieceKey.Key == keyOfformPieceToAdd.Key)
                {
                    eachFormBorderColor.FormPieceKey = keyOfformPieceToKeep;
                }
            }

            singlePattern.TableFormPiece.Remove(keyOfformPieceToAdd);

            return true;
        }

        public bool RemoveFormPiece(ISinglePatternData singlePattern, Key16 keyOfformPieceToRemove, bool keepFormpieceType = false)
        {
            if(!singlePattern.TableFormPiece.ContainsKey(keyOfformPieceToRemove))
            {
                return false;
            }

            // Usage data is refreshed before the loop, because the loop relies on it to tell
            // whether any border color row of this piece is still in use.
            singlePattern.DesignState.UpdateUsedInformation();

            // doing this to prevent enumeration error
            System.Collections.Generic.List<Key16> borderColorTableKeyListForInnerVariable = new System.Collections.Generic.List<Key16>();

            foreach (var eachFormBorderColor in singlePattern.TableFormBorderColor)
            {
                if (eachFormBorderColor.FormPieceKey.Key == keyOfformPieceToRemove.Key)
                {
                    if(singlePattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.FormBorderColor, eachFormBorderColor.Key))
                    {
                        // Returning here happens before any removal, so a piece with one used
                        // border color row is left completely unchanged.
                        return false;
                    }
                    
                    borderColorTableKeyListForInnerVariable.Add(eachFormBorderColor.Key);
                }
            }

            foreach (Key16 eachBorderColorKey in borderColorTableKeyListForInnerVariable)
            {
                singlePattern.TableFormBorderColor.Remove(eachBorderColorKey);
            }

            // With keepFormpieceType set, only the border color rows are removed and the form
            // piece entry itself stays in the table.
            if(!keepFormpieceType)
            {
                singlePattern.TableFormPiece.Remove(keyOfformPieceToRemove);
            }

            return true;
        }

        /// <summary>
        /// Returns the first piece whose name matches exactly, or Key16.Empty when none does.
        /// </summary>
        public Key16 GetKeyForFormPiece(ISinglePatternData singlePattern, string name)
        {
            foreach(var eachFormPiece in singlePattern.TableFormPiece)
            {
                if(eachFormPiece.Name.Equals(name))
                {
                    return eachFormPiece.Key;
                }    
            }

            return Key16.Empty;
        }

        public string GetNameForFormPiece(ISinglePatternData singlePattern, Key16 key)
        {
            if(singlePattern.TableFormPiece.ContainsKey(key))
            {
                return singlePattern.TableFormPiece[key].Name;
            }

            return string.Empty;
        }


        public bool RenameFormPiece(ISinglePatternData singlePattern, Key16 key, string newName)
        {
            if(!singlePattern.TableFormPiece.ContainsKey(key))
            {
                return false;
            }    

            // Renaming a piece to its own current name fails, because that name is already used by
            // the piece itself.
            if(!IsNameValidAndUnused(singlePattern, newName))
            {
                return false;
            }    

            singlePattern.TableFormPiece[key].Name = newName;

            return true;
        }


        #region private methods

        private Key16 CreateNewKey(ISinglePatternData singlePattern)
        {
            // Keys are tried from 1 upward, so freed keys are reused. The loop stops before 65535,
            // the value ConstantPlacement.KeyForStart uses, and yields Key16.Empty once 1 to 65534
            // are all taken.
            for (ushort i = 1; i < ushort.MaxValue; i++)
            {
                if (!singlePattern.TableFormPiece.ContainsKey(new Key16(i)))
                {
                    return new Key16(i);
                }
            }

            return Key16.Empty;
        }

        #endregion
    }
}
