/*
 * Keeps one opaque 3D result object for a single pattern. SetData hands the object in and GetData
 * reads it back. When the held reference changes, the owning pattern is marked modified and
 * Changed is raised with State3dProperties.Data. Order and PatternProject are not stored; each
 * access reads them through the owning pattern. Save and Load handle only the version marker of
 * the storage node, and the held object is neither written nor read by them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;
namespace Phx.Components.Data.PatternData.Pattern
{
    /// <summary>
    /// Containes 3D state data.
    /// </summary>
    internal class StateData3d : IStateData3d
    {
        /// <summary>
        /// Owning pattern, set once in the constructor. Order and PatternProject are read through
        /// its Order on each access, and SetData calls its SetModified.
        /// </summary>
        [NotNull] private readonly SinglePatternData singlePattern;
        /// <summary>
        /// The held 3D result, null until SetData is called with something else. Its type is not
        /// checked here.
        /// </summary>
        [CanBeNull] private object data3d;
        /// <summary>
        /// Subscriber list behind Changed. The add and remove accessors forward here, and
        /// FireChangedEvent raises through it with this instance as sender.
        /// </summary>
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Initializes a new instance of the <see cref="StateData3d"/> class.
        /// </summary>
        /// <param name="singlePattern"></param>
        internal StateData3d([NotNull] SinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
        }

        /// <summary>
        /// Final work that will be done when the object is destroyed
        /// </summary>
        public void Cleanup()
        {
        }

        #region Public interface
        public ISinglePatternData SinglePattern
        {
            get { return singlePattern; }
        }

        /// <summary>
        /// The explicit interface form returns the same object as the internal Order property,
        /// typed as IOrderData. Both read singlePattern.Order on every call and cache nothing.
        /// </summary>
        IOrderData IStateData3d.Order
        {
            get { return singlePattern.Order; }
        }

        [NotNull]
        internal OrderData Order
        {
            get { return singlePattern.Order; }
        }

        /// <summary>
        /// Both PatternProject forms go two steps up, from pattern to order to project, on each
        /// access.
        /// </summary>
        IPatternProjectData IStateData3d.PatternProject
        {
            get { return singlePattern.Order.PatternProject; }
        }

        [NotNull]
        internal PatternProjectData PatternProject
        {
            get { return singlePattern.Order.PatternProject; }
        }

        /// <summary>
        /// Changed event
        /// </summary>
        public event EventHandler<EventArgs<State3dProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        /// Sets calculated data.
        /// </summary>
        /// <param name="data">3D pattern.</param>
        public void SetData(object data)
        {
            // Both sides are typed object, so this is a reference comparison. Passing the same
            // instance again does nothing, while an equal but distinct object still counts as a
            // change. Example: SetData(a) followed by SetData(a) marks the pattern modified and
            // fires Changed once.
            if (data3d != data)
            {
                data3d = data;
                // The owning pattern is marked modified before any Changed handler runs.
                singlePattern.SetModified();
                FireChangedEvent(State3dProperties.Data);
            }
        }

        /// <summary>
        /// Gets calculated data.
        /// </summary>
        /// <returns> 3D pattern. </returns>
        public object GetData()
        {
            return data3d;
        }
 
        /// <summary>
        /// Fires the changed event for one property.
        /// </summary>
        /// <param name="property">Changed property.</param>
        private void FireChangedEvent(State3dProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<State3dProperties>(property));
        }
        #endregion

        #region IDataContract Members
        /// <summary>
        /// Process the task.
        /// </summary>
        /// <param name="dataTaskRef">Task</param>
        /// <param name="processType">Processing type</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Only tasks whose Property is a State3dProperties value are handled, and any other
            // property type passes with no effect. Data needs no work here, and any other
            // State3dProperties value throws ArgumentOutOfRangeException.
            if (dataTaskRef.Property is State3dProperties property)
            {
                switch (property)
                {
                    case State3dProperties.Data:
                        {
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <summary>
        /// Save data.
        /// </summary>
        /// <param name="schema">Storage schema.</param>
        /// <param name="targetNode">Target node or <see langword="null"/> if skipped because does not belong to to scheme.</param>
        /// <returns>State node.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version of this dataset in the schema. -1 means the schema leaves it out, so null is
            // returned and nothing is written. 1 is the only version accepted, and anything else
            // throws VersionNotFoundException naming this type and the version.
            int dataVersion = schema[StorageDataIdentifier.dataset277];
            if (dataVersion == -1)
            {
                return null;
            }

            if (dataVersion != 1)
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + dataVersion);
            }

            // Set data version only if this property has been saved.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", dataVersion);
            }

            // Nothing else is added here, so the node is returned only when the caller's node
            // already had attributes, or had child elements and so received v. An empty node
            // yields null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Load data.
        /// </summary>
        /// <param name="node">The node iterator to load from.</param>
        /// <returns><see langword="true"/> on success, otherwise <see langword="false"/>.</returns>
        public bool Load([NotNull] YElement node)
        {
            // VersionAttribute gives -1 when the node has no version marker. That case is reported
            // as a wrong node and is the only path returning false.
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
                        // Version 1 carries no values for this class. The version attribute is
                        // skipped and every other attribute is reported as ignored.
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.Invalid; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.Version:
                                    {
                                        // Ignore
                                        break;
                                    }
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        YElement elem;
                        // Child elements of kind n0 are passed over silently, and any other child
                        // kind is reported as ignored. Loading never changes the held 3D object.
                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out elem); kind != XmlKind.Invalid; kind = node.ElementIteratorXmlKindNext(elem))
                        {
                            switch (kind)
                            {
                                case XmlKind.n0:
                                    {
                                        // Ignore
                                        break;
                                    }
                                default:
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // An unknown version is reported as unsupported, yet Load still returns true and
                // reads nothing.
                default:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>The filename.</value>
        private string Filename
        {
            // The name is built from the owning pattern's Key through String.Format. For example,
            // a Key that formats as 7 gives PatternData3D_7.bin.
            get { return String.Format("PatternData3D_{0}.bin", singlePattern.Key); }
        }
        #endregion
    }
}
