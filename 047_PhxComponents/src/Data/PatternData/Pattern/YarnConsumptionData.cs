/*
 * Holds yarn consumption results for one pattern in two tables keyed by Key16, one per yarn and
 * one per color. Each entry holds a weight in grams and a length in metres, and a flag chooses
 * whether color values are shown instead of yarn values. Setters overwrite entries and raise
 * Changed naming the affected table, while getters return null for keys never set. CopyTo replays
 * the whole state into another instance through its public setters. Save writes the flag and one
 * child element per entry under the schema's version, and Load rebuilds both tables from such a
 * node without raising Changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Pattern
{
    
    
    internal class YarnConsumptionData : IYarnConsumptionData
    {
        /// <summary>
        /// Owning pattern, exposed both as the interface type and as the concrete type. The
        /// constructor stores it without a null check.
        /// </summary>
        [NotNull] 
        private readonly SinglePatternData singlePattern;
        
        /// <summary>
        /// Subscriber list behind Changed. Every notification goes through FireChangedEvent with
        /// this instance as sender.
        /// </summary>
        [NotNull] 
        private readonly WeakEvent changedEvent = new WeakEvent();
        
        /// <summary>
        /// Per-yarn results keyed by yarn table key. Save writes each entry as an n0 element, and
        /// Load refills the table from those elements.
        /// </summary>
        [NotNull] 
        private readonly Dictionary<Key16, YarnConsumptionValue> yarnValues = new Dictionary<Key16, YarnConsumptionValue>();
        
        /// <summary>
        /// Per-color results keyed by color table key. They are stored and saved like the yarn
        /// table, but as n1 elements.
        /// </summary>
        [NotNull] 
        private readonly Dictionary<Key16, YarnConsumptionValue> colorValues = new Dictionary<Key16, YarnConsumptionValue>();
        
        /// <summary>
        /// Chooses between showing color values and yarn values. It is false by default, and Save
        /// writes it only when true.
        /// </summary>
        private bool areColorValuesVisible;

        public YarnConsumptionData(SinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
        }
        
        public event EventHandler<EventArgs<YarnConsumptionDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }
        
        #region IYarnConsumptionData Members    
        ISinglePatternData IYarnConsumptionData.SinglePattern
        {
            get => singlePattern;
        }
        
        [NotNull]
        internal SinglePatternData SinglePattern
        {
            get => singlePattern;
        }
        
        /// <summary>
        /// Clears all yarn consumption data
        /// </summary>
        public void Clear()
        {
            // Both tables are emptied and both events fire, even when the tables were already
            // empty. The visibility flag is left as it is.
            yarnValues.Clear();
            colorValues.Clear();
            
            FireChangedEvent(YarnConsumptionDataProperties.YarnValues);
            FireChangedEvent(YarnConsumptionDataProperties.ColorValues);
        }
        
        /// <summary>
        /// Set yarn consumption value for a given yarn.
        /// </summary>
        /// <param name="yarnTableKey">Key of the Yarn. </param>
        /// <param name="weight">Total yarn weight (g)</param>
        /// <param name="length">Yarn length (m).</param>
        public void SetYarnValues(Key16 yarnTableKey, double weight, double length)
        {
            // The indexer adds a new key or replaces an existing entry. Changed fires on every
            // call, even when the stored value is identical.
            yarnValues[yarnTableKey] = new YarnConsumptionValue { Weight = weight, Length = length };
            FireChangedEvent(YarnConsumptionDataProperties.YarnValues);
        }
        
        /// <summary>
        /// Set yarn consumption value for a given yarn.
        /// </summary>
        /// <param name="yarnTableKey">Key of the Yarn. </param>
        /// <param name="value">Yarn consumption value to set</param>
        public void SetYarnValues(Key16 yarnTableKey, YarnConsumptionValue value)
        {
            // Same overwrite-and-notify behavior as the weight and length overload, with the
            // caller's value stored as given.
            yarnValues[yarnTableKey] = value;
            FireChangedEvent(YarnConsumptionDataProperties.YarnValues);
        }

        /// <summary>
        /// Set yarn consumption value for a given color.
        /// </summary>
        /// <param name="colorTableKey">Key of the Color. </param>
        /// <param name="weight">Total color weight (g)</param>
        /// <param name="length">Color length (m).</param>
        public void SetColorValues(Key16 colorTableKey, double weight, double length)
        {
            // Color-table counterpart of the yarn setter: it adds or overwrites the entry and
            // fires the ColorValues change on every call.
            colorValues[colorTableKey] = new YarnConsumptionValue { Weight = weight, Length = length };
            FireChangedEvent(YarnConsumptionDataProperties.ColorValues);
        }
        
        /// <summary>
        /// Set yarn consumption value for a given color.
        /// </summary>
        /// <param name="colorTableKey">Key of the Color. </param>
        /// <param name="value">Color value to set</param>
        public void SetColorValues(Key16 colorTableKey, YarnConsumptionValue value)
        {
            colorValues[colorTableKey] = value;
            FireChangedEvent(YarnConsumptionDataProperties.ColorValues);
        }
        
        /// <summary>
        /// Get yarn consumption value for a given yarn.
        /// </summary>
        /// <param name="yarnTableKey">Key of the Yarn. </param>
        /// <returns>Struct containing yarn weight in (g) and length in (m).</returns>
        [Pure]
        public YarnConsumptionValue? GetYarnValues(Key16 yarnTableKey)
        {
            // A missing key yields null rather than a zero entry. Callers can therefore tell a key
            // that was never set from one set to 0 g and 0 m.
            if (yarnValues.TryGetValue(yarnTableKey, out YarnConsumptionValue value))
            {
                return value;
            }
            return null;
        }
        
        /// <summary>
        /// Get yarn consumption value for a given color.
        /// </summary>
        /// <param name="colorTableKey">Key of the Color. </param>
        /// <returns>Struct containing color weight in (g) and length in (m).</returns>
        [Pure]
        public YarnConsumptionValue? GetColorValues(Key16 colorTableKey)
        {
            if (colorValues.TryGetValue(colorTableKey, out YarnConsumptionValue value))
            {
                return value;
            }
            return null;
        }
        
        /// <summary>
        /// Get or set a value indicating whether yarn consumption shall show values per color instead of per yarn
        /// </summary>
        public bool AreColorValuesVisible
        {
            get => areColorValuesVisible;
            set
            {
                // Only a real change of the flag fires the event, so setting the current value
                // again is silent.
                if (areColorValuesVisible != value)
                {
                    areColorValuesVisible = value;
                    FireChangedEvent(YarnConsumptionDataProperties.AreColorValuesVisible);
                }
            }
        }
        
        /// <summary>
        /// Returns the live table, not a copy. Entries added or removed through it raise no Changed
        /// event but do appear in Save and CopyTo, which iterate the same table.
        /// </summary>
        public Dictionary<Key16, YarnConsumptionValue> GetColorValueDictionary()
        {
            return colorValues;
        }
        
        public Dictionary<Key16, YarnConsumptionValue> GetYarnValueDictionary()
        {
            return yarnValues;
        }
        
        /// <summary>
        /// Copies the values of this instance to another consumption data instance
        /// </summary>
        /// <param name="target">Target consumption data instance</param>
        public void CopyTo(IYarnConsumptionData target)
        {
            // In this class Clear leaves the flag untouched, so setting the flag first is kept.
            // The target must be another instance: with this instance as target, Clear empties
            // both tables before the loops read them, and all entries are lost.
            target.AreColorValuesVisible = areColorValuesVisible;
            target.Clear();
            
            // Entries are set one at a time, so the target raises one change per entry. For
            // example, 3 yarns and 2 colors copied into this class give 2 events from Clear, then
            // 5 more, plus one for the flag if it differed.
            foreach (KeyValuePair<Key16, YarnConsumptionValue> item in yarnValues)
            {
                target.SetYarnValues(item.Key, item.Value);
            }
            
            foreach (KeyValuePair<Key16, YarnConsumptionValue> item in colorValues)
            {
                target.SetColorValues(item.Key, item.Value);
            }
        }
        #endregion
        
        private void FireChangedEvent(YarnConsumptionDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YarnConsumptionDataProperties>(property));
        }
        #region IDataContract Members
        /// <summary>
        /// Save data.
        /// </summary>
        /// <param name="schema">Storage schema.</param>
        /// <param name="targetNode">Target node or <see langword="null"/> if skipped because does not belong to to scheme.</param>
        /// <returns>State node.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Schema version for this dataset. -1 means it is not part of the schema and nothing
            // is written, 1 is the one layout handled, and anything else throws
            // VersionNotFoundException.
            int dataVersion = schema[StorageDataIdentifier.dataset185];
            
            switch (dataVersion)
            {
                case -1:
                    {
                        return null;
                    }
                case 1:
                    {
                        // Only a true flag is written as s0 and false is left out. On load, a
                        // missing s0 keeps whatever the flag already held.
                        if (areColorValuesVisible)
                        {
                            targetNode.SetAttributeValue("s0", areColorValuesVisible);
                        }
                        
                        // Each yarn becomes one n0 child with s1 as weight, s2 as length and s3 as
                        // the key's Key cast to int. Example: a yarn with weight 12.5 and length
                        // 40 becomes an n0 element with s1 12.5 and s2 40 beside its key.
                        foreach (KeyValuePair<Key16, YarnConsumptionValue> item in yarnValues)
                        {
                            YElement node = new YElement("n0");
                            node.SetAttributeValue("s1", item.Value.Weight);
                            node.SetAttributeValue("s2", item.Value.Length);
                            node.SetAttributeValue("s3", (int)item.Key.Key);
                            targetNode.Add(node);
                        }
                        
                        // Colors use the same three attributes under n1, so Load tells the two
                        // tables apart only by element name.
                        foreach (KeyValuePair<Key16, YarnConsumptionValue> item in colorValues)
                        {
                            YElement node = new YElement("n1");
                            node.SetAttributeValue("s1", item.Value.Weight);
                            node.SetAttributeValue("s2", item.Value.Length);
                            node.SetAttributeValue("s3", (int)item.Key.Key);
                            targetNode.Add(node);
                        }
                        
                        // Set data version only if this property has been saved.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", dataVersion);
                        }
                        break;
                    }
                default:
                    {
                        throw new VersionNotFoundException(GetType().FullName + ": " + dataVersion);
                    }
            }
            // Any content written here also sets v, so the node is returned whenever the flag was
            // true or at least one table had an entry. With both tables empty, the flag false and
            // an empty caller node, the result is null.
            return targetNode.HasAttributes ? targetNode : null;
        }
        /// <summary>
        /// Load data.
        /// </summary>
        /// <param name="node">The node iterator to load from.</param>
        /// <returns><see langword="true"/> on success, otherwise <see langword="false"/>.</returns>
        public bool Load(YElement node)
        {
            // -1 means the node has no version marker. It is reported as a wrong node, and it is
            // the only path that returns false; the data is left untouched.
            int dataVersion = node.VersionAttribute();
            
            switch (dataVersion)
            {
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                        return false;
                    }
                case 1:
                    {
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.Invalid; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.Version:
                                    {
                                        // Ignore
                                        break;
                                    }
                                case XmlKind.s0:
                                    {
                                        // Reads s0 straight into the field, so no Changed event
                                        // fires for the flag during loading. A value that does not
                                        // parse is reported as invalid, and loading goes on.
                                        if (!node.AttribIteratorValue(out areColorValuesVisible))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        
                        // The tables are emptied only after the version is known to be 1 and the
                        // attributes are read, and no events fire, so the loaded node replaces all
                        // earlier entries.
                        yarnValues.Clear();
                        colorValues.Clear();
                        
                        YElement elem;
                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out elem); kind != XmlKind.Invalid; kind = node.ElementIteratorXmlKindNext(elem))
                        {
                            switch (kind)
                            {
                                case XmlKind.n0:
                                {
                                    // These defaults apply to attributes that are absent: an n0
                                    // without s3 is stored under Key16.Empty, and one without s1
                                    // or s2 gets 0.0 for that value. Attribute kinds other than
                                    // s1, s2 and s3 are skipped without any report.
                                    double weight = 0.0;
                                    double length = 0.0;
                                    Key16 key = Key16.Empty;
                                    bool success = true;
                                    
                                    for (XmlKind attrKind = elem.AttribIteratorXmlKindFirst(); attrKind != XmlKind.Invalid; attrKind = elem.AttribIteratorXmlKindNext())
                                    {
                                        switch (attrKind)
                                        {
                                            case XmlKind.s1:
                                            {
                                                if (!elem.AttribIteratorValue(out weight))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                            case XmlKind.s2:
                                            {
                                                if (!elem.AttribIteratorValue(out length))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                            case XmlKind.s3:
                                            {
                                                if (!elem.AttribIteratorValue(out key))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    
                                    // An entry is kept only if every attribute present parsed, so
                                    // one bad value drops the whole entry. If a key appears twice,
                                    // the later entry wins.
                                    if (success)
                                    {
                                        yarnValues[key] = new YarnConsumptionValue { Weight = weight, Length = length };
                                    }
                                    break;
                                }

                                // Same parsing as n0, with the result going to the color table.
                                case XmlKind.n1:
                                {
                                    double weight = 0.0;
                                    double length = 0.0;
                                    Key16 key = Key16.Empty;
                                    bool success = true;

                                    for (XmlKind attrKind = elem.AttribIteratorXmlKindFirst(); attrKind != XmlKind.Invalid; attrKind = elem.AttribIteratorXmlKindNext())
                                    {
                                        switch (attrKind)
                                        {
                                            case XmlKind.s1:
                                            {
                                                if (!elem.AttribIteratorValue(out weight))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                            case XmlKind.s2:
                                            {
                                                if (!elem.AttribIteratorValue(out length))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                            case XmlKind.s3:
                                            {
                                                if (!elem.AttribIteratorValue(out key))
                                                {
                                                    FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                                                    success = false;
                                                }
                                                break;
                                            }
                                        }
                                    }

                                    if (success)
                                    {
                                        colorValues[key] = new YarnConsumptionValue { Weight = weight, Length = length };
                                    }
                                    break;
                                }
                                
                                default:
                                {
                                    // Unknown child elements are reported by their element name
                                    // and skipped, and the rest of the node is still read.
                                    FileReportWriter.AddWarning(node.Name.LocalName, elem.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                // An unsupported version is reported, but the tables and flag keep their previous
                // contents and Load still returns true.
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                    }
            }
            return true;
        }
        #endregion
    }
}
