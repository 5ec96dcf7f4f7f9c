/*
 * Keeps one set of raster-view grid and stitch allocation color settings per instance, with
 * defaults taken from a process-wide snapshot of options read through IInterProcessData. The
 * static constructor fills that snapshot once, ReInit refreshes it, and each new instance copies
 * it into its own member struct. Property setters change one value at a time, call SetModified on
 * the optional parent and raise Changed with the property that changed. Save writes the values as
 * version 2 attributes when the storage schema contains the dataset; Load reads version 1 or
 * version 2 attributes straight into the fields, with no parent notice and no events.
 */
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Data;



namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Container that holds the state data for color setttings for raster views.
    /// </summary>
    internal class ColorsAndSettingsForRasterViewsData : IColorsAndSettingsForRasterViewsData, IDataContract
    {
        /// <summary>
        /// Groups every setting in one value type, so a single assignment such as member =
        /// dataFromIpc would copy all of them, and the static snapshot and the per-instance values
        /// share one layout.
        /// </summary>
        struct MemberData
        {
            /// <summary>
            /// Field order here does not affect storage; Save and Load name each attribute
            /// explicitly.
            /// </summary>
            public DataColor GridMainColor;
            public int GridMainDistance;
            public int GridMainOffsetX;
            public int GridMainOffsetY;
            public DataColor GridHelpColor;
            public DataColor KnittingElementBordersColor;
            public DataColor SingleStitchAllocationColor;
            public DataColor MultiStitchAllocationColor;
            public bool IsGridMainVisible;
            public DataColor KwSingleStitchL0AllocationColor;
            public DataColor KwMultiStitchL0AllocationColor;
            public DataColor KwSingleStitchL1AllocationColor;
            public DataColor KwMultiStitchL1AllocationColor;
        }

        /// <summary>
        /// Process-wide defaults shared by all instances. Only the instance constructor reads it,
        /// so a change here affects instances created afterwards and never instances that already
        /// exist.
        /// </summary>
        private static MemberData dataFromIpc;
        
        /// <summary>
        /// Stays null when the parameterless constructor is used; setters call it with ?. so such
        /// an instance changes values without marking anything modified.
        /// </summary>
        private IModifyEnqueue parent;
        /// <summary>
        /// Holds the current values of this instance; every property getter and setter and both
        /// Save and Load work on this struct.
        /// </summary>
        private MemberData member;

        /// <summary>
        /// Initializes the <see cref="ColorsAndSettingsForRasterViewsData"/> class.
        /// </summary>
        static ColorsAndSettingsForRasterViewsData()
        {
            // Runs once per process before the first instance is built, so the snapshot is filled
            // from IInterProcessData before any instance constructor copies from it.
            DoReinit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorsAndSettingsForRasterViewsData"/> class.
        /// </summary>
        public ColorsAndSettingsForRasterViewsData()
        {
            // Copies each field of the snapshot one by one; adding a member to the struct means
            // adding a line here as well, or the new field keeps its default value.
            member.IsGridMainVisible = dataFromIpc.IsGridMainVisible;
            member.GridMainColor = dataFromIpc.GridMainColor;
            member.GridMainDistance = dataFromIpc.GridMainDistance;
            member.GridMainOffsetX = dataFromIpc.GridMainOffsetX;
            member.GridMainOffsetY = dataFromIpc.GridMainOffsetY;
            member.GridHelpColor = dataFromIpc.GridHelpColor;
            member.KnittingElementBordersColor = dataFromIpc.KnittingElementBordersColor;
            member.SingleStitchAllocationColor = dataFromIpc.SingleStitchAllocationColor;
            member.MultiStitchAllocationColor = dataFromIpc.MultiStitchAllocationColor;
            member.KwSingleStitchL0AllocationColor = dataFromIpc.KwSingleStitchL0AllocationColor;
            member.KwMultiStitchL0AllocationColor = dataFromIpc.KwMultiStitchL0AllocationColor;
            member.KwSingleStitchL1AllocationColor = dataFromIpc.KwSingleStitchL1AllocationColor;
            member.KwMultiStitchL1AllocationColor = dataFromIpc.KwMultiStitchL1AllocationColor;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the snapshot defaults are in place
        /// before the parent is stored; no setter runs, so building an instance never calls
        /// SetModified.
        /// </summary>
        public ColorsAndSettingsForRasterViewsData([NotNull] IModifyEnqueue parent) : this()
        {
            this.parent = parent;
        }

        /// <summary>
        /// Refreshes only the static snapshot. The values of this instance and of every other
        /// existing instance stay as they are, and no Changed event fires; only instances
        /// constructed afterwards see the new options.
        /// </summary>
        public void ReInit()
        {
            DoReinit();
        }

        /// <summary />
        private static void DoReinit()
        {
            // Resolves the service each time it runs, so a reinit picks up whatever instance the
            // dependency injection factory returns at that moment.
            var ipc = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            dataFromIpc.IsGridMainVisible = ipc.GetOptionsGridMainVisible(); ;
            dataFromIpc.GridMainColor = ipc.GetOptionsGridMainColor();
            dataFromIpc.GridMainDistance = ipc.GetOptionsGridMainDistance();
            // Unlike the other values, the grid offsets do not come from the options; every
            // snapshot starts them at 0, so a new instance has offsets 0 until a setter or Load
            // changes them.
            dataFromIpc.GridMainOffsetX = 0;
            dataFromIpc.GridMainOffsetY = 0;
            dataFromIpc.GridHelpColor = ipc.GetOptionsGridHelpColor();
            dataFromIpc.KnittingElementBordersColor = ipc.GetOptionsKnittingElementBordersColor();
            dataFromIpc.SingleStitchAllocationColor = ipc.GetOptionsSingleStitchAllocationColor();
            dataFromIpc.MultiStitchAllocationColor = ipc.GetOptionsMultiStitchAllocationColor();
            dataFromIpc.KwSingleStitchL0AllocationColor = ipc.GetOptionsKwSingleStitchL0AllocationColor();
            dataFromIpc.KwMultiStitchL0AllocationColor = ipc.GetOptionsKwMultiStitchL0AllocationColor(); ;
            dataFromIpc.KwSingleStitchL1AllocationColor = ipc.GetOptionsKwSingleStitchL1AllocationColor();
            dataFromIpc.KwMultiStitchL1AllocationColor = ipc.GetOptionsKwMultiStitchL1AllocationColor();
        }

        /// <summary>
        /// 'Changed' event implementation of <see cref="IColorsAndSettingsForRasterViewsData"/>.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Handlers are stored in a WeakEvent, so subscribing does not by itself keep the
        /// subscriber alive through this object.
        /// </summary>
        public event EventHandler<EventArgs<ColorsAndSettingsForRasterViewsDataProperties>> Changed { add { changedEvent.Add(value); } remove { changedEvent.Remove(value); } }

        /// <summary>
        /// Property.
        /// </summary>
        public bool IsGridMainVisible
        {
            get { return member.IsGridMainVisible; }
            // Each setter follows the same steps: compare, store, mark the parent modified, then
            // raise Changed. Assigning the current value does nothing at all. For example, setting
            // GridMainDistance from 10 to 10 neither calls SetModified nor fires an event, while
            // 10 to 12 does both and reports GridMainDistance.
            set { if (member.IsGridMainVisible != value) { member.IsGridMainVisible = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.IsGridMainVisible); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor GridMainColor
        {
            get { return member.GridMainColor; }
            // DataColor is compared with !=, so whether a color counts as unchanged depends on how
            // DataColor defines that operator.
            set { if (member.GridMainColor != value) { member.GridMainColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.GridMainColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public int GridMainDistance
        {
            get { return member.GridMainDistance; }
            set { if (member.GridMainDistance != value) { member.GridMainDistance = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.GridMainDistance); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public int GridMainOffsetX
        {
            get { return member.GridMainOffsetX; }
            // The offsets are plain ints with no range check here; any value, negative ones
            // included, is stored and later saved as given.
            set { if (member.GridMainOffsetX != value) { member.GridMainOffsetX = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.GridMainOffsetX); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public int GridMainOffsetY
        {
            get { return member.GridMainOffsetY; }
            set { if (member.GridMainOffsetY != value) { member.GridMainOffsetY = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.GridMainOffsetY); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor GridHelpColor
        {
            get { return member.GridHelpColor; }
            set { if (member.GridHelpColor != value) { member.GridHelpColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.GridHelpColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor KnittingElementBordersColor
        {
            get { return member.KnittingElementBordersColor; }
            set { if (member.KnittingElementBordersColor != value) { member.KnittingElementBordersColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.KnittingElementBordersColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor SingleStitchAllocationColor
        {
            get { return member.SingleStitchAllocationColor; }
            set { if (member.SingleStitchAllocationColor != value) { member.SingleStitchAllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.SingleStitchAllocationColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor MultiStitchAllocationColor
        {
            get { return member.MultiStitchAllocationColor; }
            set { if (member.MultiStitchAllocationColor != value) { member.MultiStitchAllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.MultiStitchAllocationColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor KwSingleStitchL0AllocationColor
        {
            get { return member.KwSingleStitchL0AllocationColor; }
            set { if (member.KwSingleStitchL0AllocationColor != value) { member.KwSingleStitchL0AllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.KwSingleStitchL0AllocationColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor KwMultiStitchL0AllocationColor
        {
            get { return member.KwMultiStitchL0AllocationColor; }
            set { if (member.KwMultiStitchL0AllocationColor != value) { member.KwMultiStitchL0AllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.KwMultiStitchL0AllocationColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor KwSingleStitchL1AllocationColor
        {
            get { return member.KwSingleStitchL1AllocationColor; }
            set { if (member.KwSingleStitchL1AllocationColor != value) { member.KwSingleStitchL1AllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.KwSingleStitchL1AllocationColor); } }
        }

        /// <summary>
        /// Property.
        /// </summary>
        public DataColor KwMultiStitchL1AllocationColor
        {
            get { return member.KwMultiStitchL1AllocationColor; }
            set { if (member.KwMultiStitchL1AllocationColor != value) { member.KwMultiStitchL1AllocationColor = value; parent?.SetModified(); FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties.KwMultiStitchL1AllocationColor); } }
        }

        /// <summary />
        public void CopyTo(IColorsAndSettingsForRasterViewsData target)
        {
            // Writes through the target's property setters rather than its fields, so a target of
            // this class only marks its parent modified and raises Changed for values that
            // actually differ. Each changed value produces its own event, in the order of these
            // lines.
            target.IsGridMainVisible = IsGridMainVisible;
            target.GridMainColor = GridMainColor;
            target.GridMainDistance = GridMainDistance;
            target.GridMainOffsetX = GridMainOffsetX;
            target.GridMainOffsetY = GridMainOffsetY;
            target.GridHelpColor = GridHelpColor;
            target.KnittingElementBordersColor = KnittingElementBordersColor;
            target.SingleStitchAllocationColor = SingleStitchAllocationColor;
            target.MultiStitchAllocationColor = MultiStitchAllocationColor;
            target.KwSingleStitchL0AllocationColor = KwSingleStitchL0AllocationColor;
            target.KwMultiStitchL0AllocationColor = KwMultiStitchL0AllocationColor;
            target.KwSingleStitchL1AllocationColor = KwSingleStitchL1AllocationColor;
            target.KwMultiStitchL1AllocationColor = KwMultiStitchL1AllocationColor;
        }

        private void FireChangedEvent(ColorsAndSettingsForRasterViewsDataProperties property)
        {
            // Builds a new argument object per change, carrying the enum value of the one property
            // that changed, and passes this instance as the sender.
            this.changedEvent.FireEvent(this, new EventArgs<ColorsAndSettingsForRasterViewsDataProperties>(property));
        }

        /// <summary>
        /// IDataContract implementation.
        /// Changes internally stored object's parent by given new parent. No translation table can be provided, since this type is top level data container.
        /// </summary>
        internal void Relocate(IModifyEnqueue newParent)
        {
            // Only swaps the object told about later modifications; no values change and no
            // SetModified call is made for the move itself.
            parent = newParent;
        }

        /// <summary>
        /// IDataContract implementation for this type and all sub-types.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset280]; // Returns -1, if identifier is not contained in schema
            // The schema decides the output format. An absent dataset yields null, so the caller
            // gets no node, and any version other than 2 throws instead of writing a partial node.
            switch(version)
            {
                case -1: return null;
                case 2:
                    // Colors are written as hex strings, which Load turns back into DataColor
                    // through its string constructor.
                    targetNode.SetAttributeValue("t0", ((DataColor)member.GridMainColor).ToHex());
                    targetNode.SetAttributeValue("t1", member.GridMainDistance);
                    targetNode.SetAttributeValue("t2", member.GridMainOffsetX);
                    targetNode.SetAttributeValue("t3", member.GridMainOffsetY);
                    targetNode.SetAttributeValue("t4", ((DataColor)member.GridHelpColor).ToHex());
                    targetNode.SetAttributeValue("t5", ((DataColor)member.KnittingElementBordersColor).ToHex());
                    targetNode.SetAttributeValue("t6", ((DataColor)member.SingleStitchAllocationColor).ToHex());
                    targetNode.SetAttributeValue("t7", ((DataColor)member.MultiStitchAllocationColor).ToHex());
                    // Attribute names are short codes: t0 to t8 for the first nine settings and u0
                    // to u3 for the four later colors. With version 2, the node ends up with these
                    // thirteen values plus v, fourteen attributes in all.
                    targetNode.SetAttributeValue("t8", member.IsGridMainVisible);
                    targetNode.SetAttributeValue("u0", ((DataColor)member.KwSingleStitchL0AllocationColor).ToHex());
                    targetNode.SetAttributeValue("u1", ((DataColor)member.KwMultiStitchL0AllocationColor).ToHex());
                    targetNode.SetAttributeValue("u2", ((DataColor)member.KwSingleStitchL1AllocationColor).ToHex());
                    targetNode.SetAttributeValue("u3", ((DataColor)member.KwMultiStitchL1AllocationColor).ToHex());
                    // The version attribute is what Load reads back to pick its parsing branch, so
                    // it has to match a case Load knows.
                    targetNode.SetAttributeValue("v", version);
                    break;
                default: throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }

            // A node without attributes is reported as null, which lets the caller skip storing
            // it.
            if (!targetNode.HasAttributes)
                return null;
            return targetNode;
        }

        /// <summary>
        /// IDataContract implementation.
        /// </summary>
        public bool Load(YElement node)
        {
            // Picks the parsing rules from the node's own version attribute, independent of the
            // schema used by Save.
            var version = node.VersionAttribute();
            switch (version)
            {
                // A node with no readable version counts as the wrong node: the error is recorded
                // and false is returned, with no field changed.
                case -1: AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true); return false;
                // Version 1 files have no Kw colors; those four fields keep the values this
                // instance already had, usually the snapshot defaults.
                case 1:
                    {
                        // Walks the attributes one at a time through the node's iterator, which
                        // reports each attribute's kind; the loop ends when the iterator returns
                        // XmlKind.undefined.
                        for (var iter = node.AttribIteratorXmlKindFirst(); iter != XmlKind.undefined; iter = node.AttribIteratorXmlKindNext())
                        {
                            switch (iter)
                            {
                                // Version and Kind are bookkeeping attributes, not settings, so
                                // they are skipped without a warning.
                                case XmlKind.Version: break;
                                case XmlKind.Kind: break;
                                case XmlKind.GridMainColor:
                                    // The color text is read into a local first, so a read failure
                                    // or a string DataColor cannot parse records an error and
                                    // leaves the previous color in place.
                                    var valueGridMainColor0 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueGridMainColor0)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    // Any exception from the DataColor constructor is caught here,
                                    // so one bad color value does not stop the remaining
                                    // attributes from loading.
                                    try { member.GridMainColor = new DataColor(valueGridMainColor0); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.GridMainDistance:
                                    // The integer is read straight into the member field as an out
                                    // argument. An out argument must be assigned before the method
                                    // returns, so the previous value is not kept when reading
                                    // fails; the field holds whatever AttribIteratorValue
                                    // assigned.
                                    if (!node.AttribIteratorValue(out member.GridMainDistance)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridMainOffsetX:
                                    if (!node.AttribIteratorValue(out member.GridMainOffsetX)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridMainOffsetY:
                                    if (!node.AttribIteratorValue(out member.GridMainOffsetY)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridHelpColor:
                                    var valueGridHelpColor0 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueGridHelpColor0)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.GridHelpColor = new DataColor(valueGridHelpColor0); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.KnittingElementBordersColor:
                                    var valueKnittingElementBordersColor0 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKnittingElementBordersColor0)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KnittingElementBordersColor = new DataColor(valueKnittingElementBordersColor0); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.SingleStitchAllocationColor:
                                    var valueSingleStitchAllocationColor0 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueSingleStitchAllocationColor0)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.SingleStitchAllocationColor = new DataColor(valueSingleStitchAllocationColor0); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.MultiStitchAllocationColor:
                                    var valueMultiStitchAllocationColor0 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueMultiStitchAllocationColor0)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.MultiStitchAllocationColor = new DataColor(valueMultiStitchAllocationColor0); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.IsGridMainVisible:
                                    // Like the integers, the flag is read directly into the member
                                    // field, so a failed read replaces the old value with whatever
                                    // the iterator assigned.
                                    if (!node.AttribIteratorValue(out member.IsGridMainVisible)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                // An attribute kind this version does not expect, such as a Kw
                                // color in a version 1 node, is reported as ignored and loading
                                // goes on.
                                default: AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored); break;
                            }
                        }
                        break;
                    }
                // Version 2 is the format Save writes; it reads the same values as version 1 plus
                // the four Kw colors.
                case 2:
                    {
                        for (XmlKind iter = node.AttribIteratorXmlKindFirst(); iter != XmlKind.undefined; iter = node.AttribIteratorXmlKindNext())
                        {
                            switch (iter)
                            {
                                // Only Version is skipped here; a Kind attribute in a version 2
                                // node reaches the default branch and is reported as an ignored
                                // value.
                                case XmlKind.Version: break;
                                case XmlKind.GridMainColor:
                                    string valueGridMainColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueGridMainColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.GridMainColor = new DataColor(valueGridMainColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.GridMainDistance:
                                    if (!node.AttribIteratorValue(out member.GridMainDistance)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridMainOffsetX:
                                    if (!node.AttribIteratorValue(out member.GridMainOffsetX)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridMainOffsetY:
                                    if (!node.AttribIteratorValue(out member.GridMainOffsetY)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                case XmlKind.GridHelpColor:
                                    string valueGridHelpColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueGridHelpColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.GridHelpColor = new DataColor(valueGridHelpColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.KnittingElementBordersColor:
                                    string valueKnittingElementBordersColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKnittingElementBordersColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KnittingElementBordersColor = new DataColor(valueKnittingElementBordersColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.SingleStitchAllocationColor:
                                    string valueSingleStitchAllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueSingleStitchAllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.SingleStitchAllocationColor = new DataColor(valueSingleStitchAllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.MultiStitchAllocationColor:
                                    string valueMultiStitchAllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueMultiStitchAllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.MultiStitchAllocationColor = new DataColor(valueMultiStitchAllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.IsGridMainVisible:
                                    if (!node.AttribIteratorValue(out member.IsGridMainVisible)) { AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue); break; }
                                    break;
                                // The Kw colors are read the same way as the other colors, through
                                // a local string and a guarded DataColor constructor.
                                case XmlKind.KwSingleStitchL0AllocationColor:
                                    string valueKwSingleStitchL0AllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKwSingleStitchL0AllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KwSingleStitchL0AllocationColor = new DataColor(valueKwSingleStitchL0AllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.KwMultiStitchL0AllocationColor:
                                    string valueKwMultiStitchL0AllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKwMultiStitchL0AllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KwMultiStitchL0AllocationColor = new DataColor(valueKwMultiStitchL0AllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.KwSingleStitchL1AllocationColor:
                                    string valueKwSingleStitchL1AllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKwSingleStitchL1AllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KwSingleStitchL1AllocationColor = new DataColor(valueKwSingleStitchL1AllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                case XmlKind.KwMultiStitchL1AllocationColor:
                                    string valueKwMultiStitchL1AllocationColor1 = string.Empty;
                                    if (!node.AttribIteratorValue(out valueKwMultiStitchL1AllocationColor1)) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); break; }
                                    try { member.KwMultiStitchL1AllocationColor = new DataColor(valueKwMultiStitchL1AllocationColor1); }
                                    catch (Exception) { AddError(node.Name.LocalName, iter, FileReport.ErrorType.InvalidValue); }
                                    break;
                                // Loading writes fields directly rather than through the
                                // properties, so no attribute read here calls SetModified or
                                // raises Changed; listeners learn of loaded values only through
                                // some other path.
                                default: AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored); break;
                            }
                        }
                        break;
                    }
                // An unknown version is recorded as unsupported, but nothing is read and control
                // still reaches the return true below.
                default: AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported); break;
            }
            // True means the node had a version, not that every value loaded; bad values are
            // reported through AddError or AddWarning and loading carries on, with the affected
            // fields changed or kept as described above.
            return true;
        }
    }
}
