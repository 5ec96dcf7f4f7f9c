/*
 * Saves two optional pattern elements, Form and Form1x1, under a storage schema. When dataset255
 * maps to version 1, each element that is not null saves itself into a child node, n0 or n1, and
 * the target node is returned only if it gained something.
 */
using System.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.Shape
{
    internal class FormInformationData
    {
        internal PatternElementData Form { get; set; }
        internal PatternElementData Form1x1 { get; set; }

        #region Storage

        /// <summary>
        /// Returns null when the schema gives -1 for dataset255 or when both elements are null. Any
        /// other version throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            StorageDataIdentifier identifier = StorageDataIdentifier.dataset255;
            int key = schema[identifier];
            if (key != -1)
            {
                switch(key)
                {
                    case 1:
                        if (Form != null) targetNode.Add(Form.Save(schema, new YElement("n0")));
                        if (Form1x1 != null) targetNode.Add(Form1x1.Save(schema, new YElement("n1")));
                        if (targetNode.HasAttributes || targetNode.HasElements)
                            targetNode.SetAttributeValue("v", key);
                        break;
                    default: throw new VersionNotFoundException(GetType().FullName + ": " + key);
                }

                if (!targetNode.HasAttributes) return null;
                return targetNode;
            }
            return null;
        }

        #endregion
    }
}
