/*
 * Holds the drawing-attribute objects that carry current drawing settings. They include plain
 * property holders for control data, color and module arrangement; classes with no members of
 * their own; and classes with behaviour for form flags, insert modes, inside/outside form,
 * jacquard, knitting elements with repetition, and needle actions. The knitting-element classes
 * share a module region host and read region data from it. The form-flag class masks the host's
 * active form flags, and the repetition class forwards the host to an inner repetition helper.
 * DrawingAttributeInsertMode raises a Changed event with the affected kind when an insert or
 * can-insert switch changes through its setter, and it keeps replace-color items built from the
 * active pattern element's colors.
 */
namespace Phx.Components.Business.DrawingAttribute
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using JetBrains.Annotations;

    using Phx.Components.Business.IDrawingAttribute;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

    /// <summary>
    /// Plain settable holder; the two nullable flags can stay null, which is a third state distinct
    /// from true and false.
    /// </summary>
    internal class DrawingAttributeCdOptions : IDrawingAttributeCdOptions
    {
        #region Properties and Indexers

        /// <inheritdoc/>
        public IControlDataBaseRw ControlData { get; set; }

        /// <inheritdoc/>
        public IModuleRegionHost ModuleRegionHost { get; set; }

        public bool? ChangeValueByIncrementing { get; set; }

        public bool? RowDataAttributeIsDesignRow { get; set; }

        #endregion
    }

    /// <summary>
    /// Declares no members beyond its interface, so instances differ only by their type.
    /// </summary>
    internal class DrawingAttributeCdTransparent : IDrawingAttributeCdTransparent
    {
    }

    internal class DrawingAttributeColorArrangeElement : IDrawingAttributeColorArrangeElement
    {
        #region Properties and Indexers

        /// <inheritdoc/>
        public IColorArrangementData ColorArrangeElement { get; set; }

        #endregion
    }

    internal class DrawingAttributeDefault : IDrawingAttributeDefault
    {
    }

    internal class DrawingAttributeDelete : IDrawingAttributeDelete
    {
    }

    [DebuggerDisplay("FormNeedleData = FormFlags={FormFlags}, FormFlagsL1={FormFlagsL1}, Delete={DoDelete}]")]
    internal class DrawingAttributeFormNeedleData : DrawingAttributeKnittingElement, IDrawingAttributeFormNeedleData
    {
        #region Fields

        /// <summary>Stores the <see cref="FormFlags"/> value.</summary>
        private FormFlags formFlags;

        #endregion

        #region Properties and Indexers

        /// <inheritdoc/>
        public FormFlags FormFlags
        {
            get
            {
                return this.formFlags;
            }

            // Private, so outside code sets the flags only through CheckAndSetShapeFlags. Each
            // assignment, even of an unchanged value, also ANDs the host module's ActiveFormFlags
            // with the mask, clearing every bit outside it. With no host, only the field changes.
            private set
            {
                this.formFlags = value;

                if (this.ModuleRegionHost != null)
                {
                    this.ModuleRegionHost.Module.MetaData.ActiveFormFlags &= (FormFlags)0xFE00; // Reset current FormFlags
                }
            }
        }

        /// <inheritdoc/>
        public FormFlags FormFlagsL1 { get; set; }

        /// <inheritdoc/>
        public bool DoDelete { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Takes the module type from the host, or ModuleTypes.Undefined when no host is set, and
        /// hands it to the two-argument overload.
        /// </summary>
        public void CheckAndSetShapeFlags(FormFlags newFormFlags)
        {
            // Determine ketype:
            var ketype = ModuleTypes.Undefined;
            if (this.ModuleRegionHost != null)
            {
                ketype = this.ModuleRegionHost.Module.ModuleType;
            }

            this.CheckAndSetShapeFlags(newFormFlags, ketype);
        }

        /// <summary>
        /// Ends by storing newFormFlags through the private FormFlags setter, so the host's active
        /// form flags are masked as a side effect of every call.
        /// </summary>
        public void CheckAndSetShapeFlags(FormFlags newFormFlags, ModuleTypes ketype)
        {
            // Perform basic checks for ketype Shape...:
            if (false /* other version: ketype == ModuleTypes.ShapeNarrowing (no such module type here) */)
            {
                if (FormFlagsEncoder.GetNarrowingOverlapWidth(newFormFlags) == ShapeOverlapWidthNarrowing.Automatic)
                {
                    newFormFlags = FormFlagsEncoder.SetNarrowingOverlapWidth(newFormFlags, ShapeOverlapWidthNarrowing.One);
                }
            }
            else if (false /* other version: ketype == ModuleTypes.ShapeWidening (no such module type here) */)
            {
                if (FormFlagsEncoder.GetWideningOverlapWidth(newFormFlags) == ShapeOverlapWidthWidening.Automatic)
                {
                    newFormFlags = FormFlagsEncoder.SetWideningOverlapWidth(newFormFlags, ShapeOverlapWidthWidening.One);
                }

                if (FormFlagsEncoder.GetWideningSteppingDirection(newFormFlags) == ShapeSteppingDirection.Automatic)
                {
                    newFormFlags = FormFlagsEncoder.SetWideningSteppingDirection(
                        newFormFlags, ShapeSteppingDirection.ToRight);
                }
            }
            else if (false /* other version: ketype == ModuleTypes.Knittened (no such module type here) */)
            {
                newFormFlags = 0;
            }

            // Goes through the property rather than the field, because the host-flag reset lives
            // in the setter.
            this.FormFlags = newFormFlags;
        }

        /// <inheritdoc />
        public object Clone()
        {
            // Shallow copy: the clone keeps the same host reference and copies the flag and delete
            // values.
            return this.MemberwiseClone();
        }

        public override bool Equals(object value)
        {
            if (value == null)
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            // Requires an exact type match, so an instance of a derived type never equals this one
            // even when its fields match.
            if (value.GetType() != typeof(DrawingAttributeFormNeedleData))
            {
                return false;
            }

            return this.Equals((DrawingAttributeFormNeedleData)value);
        }

        public bool Equals(DrawingAttributeFormNeedleData other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The host counts only when both refer to the very same instance; the two flag values
            // and DoDelete compare by value.
            return ReferenceEquals(other.ModuleRegionHost, this.ModuleRegionHost) && other.FormFlags == this.FormFlags
                   && other.FormFlagsL1 == this.FormFlagsL1 && other.DoDelete.Equals(this.DoDelete);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR wrap on overflow instead of throwing in a
            // checked build. With no host, hashCode starts at 0, so after the first step it equals
            // the FormFlags hash.
            unchecked
            {
                int hashCode = this.ModuleRegionHost != null ? this.ModuleRegionHost.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ this.FormFlags.GetHashCode();
                hashCode = (hashCode * 397) ^ this.FormFlagsL1.GetHashCode();
                hashCode = (hashCode * 397) ^ this.DoDelete.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }

    /// <summary>
    /// Keeps five insert-mode switches and five can-insert switches, one pair per
    /// GlobalStatusInsertMode kind, plus the replace-color list and the layer option. Changes to
    /// the switches are reported both through Changed (with the kind) and through property-change
    /// notification.
    /// </summary>
    public class DrawingAttributeInsertMode : ViewModelBase, IDrawingAttributeInsertMode
    {
        #region Class Members

        /// <summary>
        /// Stores the Changed subscribers; the event accessors add to and remove from this object
        /// rather than a delegate field.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Protected backing fields let derived classes write them directly, which bypasses the
        /// setters' Changed events and notifications.
        /// </summary>
        protected bool canInsertColors;

        protected bool canInsertControlData;

        protected bool canInsertNeedleActions;

        protected bool canInsertShapeSymbols;

        protected bool canInsertStitchLength;

        protected bool isChangeColorsPopupOpen;

        protected bool isInsertModeColors;

        protected bool isInsertModeControlData;

        protected bool isInsertModeNeedleActions;

        protected bool isInsertModeShapeSymbols;

        protected bool isInsertModeStitchLength;

        #endregion

        #region Fields

        /// <summary>
        /// Replaced as a whole by SetReplaceColorItems and never edited in place, so a list handed
        /// out earlier stays unchanged by this class.
        /// </summary>
        private List<IReplaceColorItem> availableReplaceColors = new List<IReplaceColorItem>();

        /// <summary>
        /// Holds the enum's default value until KwLayerInsertOption is assigned.
        /// </summary>
        private KwLayer kwLayerInsertOption; // = KwLayer.None; (other version: KwLayer holds no "nothing" value)

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Every insert mode and every can-insert switch starts enabled, so
        /// GetGlobalStatusInsertMode initially reports all five kinds.
        /// </summary>
        public DrawingAttributeInsertMode()
        {
            this.isInsertModeColors = true;
            this.isInsertModeNeedleActions = true;
            this.isInsertModeControlData = true;
            this.isInsertModeStitchLength = true;
            this.isInsertModeShapeSymbols = true;

            this.canInsertColors = true;
            this.canInsertNeedleActions = true;
            this.canInsertControlData = true;
            this.canInsertStitchLength = true;
            this.canInsertShapeSymbols = true;
        }

        #endregion

        #region Public Events

        /// <summary>Occurs when the global attributes are changed.</summary>
        public event EventHandler<EventArgs<GlobalStatusInsertMode>> Changed
        {
            add
            {
                this.changedEvent.Add(value);
            }

            remove
            {
                this.changedEvent.Remove(value);
            }
        }

        #endregion

        #region Properties and Indexers

        /// <inheritdoc/>
        public IReadOnlyList<IReplaceColorItem> AvailableReplaceColors
        {
            get
            {
                // Returns the internal list itself typed as read-only; no copy is made.
                return this.availableReplaceColors;
            }
        }

        /// <inheritdoc/>
        public bool CanInsertColors
        {
            get
            {
                return this.canInsertColors;
            }

            // Ignores an equal value. Otherwise it stores the value, raises Changed with the
            // Colors kind, and then raises the property-change notification, in that order.
            // CanInsertColors and IsInsertModeColors report the same kind, so a Changed listener
            // cannot tell them apart from the argument.
            set
            {
                if (this.canInsertColors == value)
                {
                    return;
                }

                this.canInsertColors = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.Colors);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool CanInsertControlData
        {
            get
            {
                return this.canInsertControlData;
            }

            // Same pattern as CanInsertColors, reporting the ControlData kind.
            set
            {
                if (this.canInsertControlData == value)
                {
                    return;
                }

                this.canInsertControlData = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.ControlData);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool CanInsertNeedleActions
        {
            get
            {
                return this.canInsertNeedleActions;
            }

            // Same pattern, reporting the NeedleActions kind.
            set
            {
                if (this.canInsertNeedleActions == value)
                {
                    return;
                }

                this.canInsertNeedleActions = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.NeedleActions);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool CanInsertShapeSymbols
        {
            get
            {
                return this.canInsertShapeSymbols;
            }

            // Same pattern, reporting the ShapeSymbols kind.
            set
            {
                if (this.canInsertShapeSymbols == value)
                {
                    return;
                }

                this.canInsertShapeSymbols = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.ShapeSymbols);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool CanInsertStitchLength
        {
            get
            {
                return this.canInsertStitchLength;
            }

            // Same pattern, reporting the StitchLength kind.
            set
            {
                if (this.canInsertStitchLength == value)
                {
                    return;
                }

                this.canInsertStitchLength = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.StitchLength);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>Gets a value indicating whether any item in <see cref="AvailableReplaceColors"/> has a new color.</summary>
        public bool IsAnyColorToReplace
        {
            get
            {
                // True as soon as one item's new key differs from its old key, compared by their
                // Key values; false for an empty list.
                return this.availableReplaceColors.Any(x => x.OldColorKey.Key != x.NewColorKey.Key);
            }
        }

        /// <inheritdoc/>
        public bool IsInsertModeColors
        {
            get
            {
                return this.isInsertModeColors;
            }

            set
            {
                if (this.isInsertModeColors == value)
                {
                    return;
                }

                this.isInsertModeColors = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.Colors);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool IsChangeColorsPopupOpen
        {
            get
            {
                return this.isChangeColorsPopupOpen;
            }

            // Raises only the property-change notification; opening or closing the popup never
            // fires Changed.
            set
            {
                if (this.isChangeColorsPopupOpen == value)
                {
                    return;
                }

                this.isChangeColorsPopupOpen = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool IsInsertModeControlData
        {
            get
            {
                return this.isInsertModeControlData;
            }

            set
            {
                if (this.isInsertModeControlData == value)
                {
                    return;
                }

                this.isInsertModeControlData = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.ControlData);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool IsInsertModeNeedleActions
        {
            get
            {
                return this.isInsertModeNeedleActions;
            }

            set
            {
                if (this.isInsertModeNeedleActions == value)
                {
                    return;
                }

                this.isInsertModeNeedleActions = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.NeedleActions);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool IsInsertModeShapeSymbols
        {
            get
            {
                return this.isInsertModeShapeSymbols;
            }

            set
            {
                if (this.isInsertModeShapeSymbols == value)
                {
                    return;
                }

                this.isInsertModeShapeSymbols = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.ShapeSymbols);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public bool IsInsertModeStitchLength
        {
            get
            {
                return this.isInsertModeStitchLength;
            }

            set
            {
                if (this.isInsertModeStitchLength == value)
                {
                    return;
                }

                this.isInsertModeStitchLength = value;
                this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.StitchLength);
                this.OnAutoPropertyChanged();
            }
        }

        /// <inheritdoc/>
        public KwLayer KwLayerInsertOption
        {
            get
            {
                return this.kwLayerInsertOption;
            }

            // Like the popup flag, a layer change raises property-change notification but no
            // Changed event.
            set
            {
                if (this.kwLayerInsertOption == value)
                {
                    return;
                }

                this.kwLayerInsertOption = value;
                this.OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Sets the drawing attribute insert mode.</summary>
        /// <param name="globalStatusInsertMode">The global insert mode.</param>
        /// <param name="silent">A value indicating whether to dose send the <see cref="Changed"/> event.</param>
        public void SetGlobalStatusInsertMode(GlobalStatusInsertMode globalStatusInsertMode, bool silent = true)
        {
            // Collects, per kind, whether the requested flag differs from the current field. This
            // must run before the fields are overwritten below, or every comparison would find no
            // change. Example: with all five on and Colors|ControlData passed, changedKinds
            // becomes NeedleActions|ShapeSymbols|StitchLength.
            var changedKinds = (GlobalStatusInsertMode)0;
            if (this.isInsertModeColors != globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.Colors))
            {
                changedKinds |= GlobalStatusInsertMode.Colors;
            }

            if (this.isInsertModeControlData != globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.ControlData))
            {
                changedKinds |= GlobalStatusInsertMode.ControlData;
            }

            if (this.isInsertModeNeedleActions != globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.NeedleActions))
            {
                changedKinds |= GlobalStatusInsertMode.NeedleActions;
            }

            if (this.isInsertModeShapeSymbols != globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.ShapeSymbols))
            {
                changedKinds |= GlobalStatusInsertMode.ShapeSymbols;
            }

            if (this.isInsertModeStitchLength != globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.StitchLength))
            {
                changedKinds |= GlobalStatusInsertMode.StitchLength;
            }

            // Writes the fields directly, so none of the individual setters' Changed events or
            // property-change notifications run.
            this.isInsertModeColors = globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.Colors);
            this.isInsertModeControlData = globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.ControlData);
            this.isInsertModeNeedleActions = globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.NeedleActions);
            this.isInsertModeShapeSymbols = globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.ShapeSymbols);
            this.isInsertModeStitchLength = globalStatusInsertMode.HasFlag(GlobalStatusInsertMode.StitchLength);

            // silent defaults to true. When false, one Changed event carries all changed kinds
            // together, and it fires even when nothing changed, with a zero argument.
            if (!silent)
            {
                this.FireGlobalStatusInsertModeChanged(changedKinds);
            }
        }

        /// <summary>Gets the global insert criteria of the drawing attribute.</summary>
        /// <returns>The global insert criteria</returns>
        public GlobalStatusInsertMode GetGlobalStatusInsertMode()
        {
            // Reads through the properties and ORs one value per enabled mode; with every mode
            // off, the result is zero.
            return (GlobalStatusInsertMode)((this.IsInsertModeColors ? 1 : 0) | (this.IsInsertModeControlData ? 2 : 0)
                                            | (this.IsInsertModeNeedleActions ? 4 : 0)
                                            | (this.IsInsertModeShapeSymbols ? 8 : 0)
                                            | (int)(this.IsInsertModeStitchLength ? GlobalStatusInsertMode.StitchLength : 0));
        }

        /// <summary>Sets the available colors to replace.</summary>
        /// <param name="daPatternElement">The pattern element.</param>
        /// <remarks>
        /// This methods tries to initialize <see cref="ReplaceColorItem.NewColorTableItem"/> with <see
        /// cref="ReplaceColorItem.OldColorTableItem"/>.
        /// </remarks>
        public void SetReplaceColorItems(IDrawingAttributePatternElement daPatternElement)
        {
            // The new list starts empty, so a null pattern element leaves AvailableReplaceColors
            // empty.
            var colorItems = new List<IReplaceColorItem>();
            if (daPatternElement != null)
            {
                // Keeps only the colour-table entries whose key appears among the colours of the
                // active pattern element's state data. The item order follows the table's order,
                // not the state's.
                var stateColors = daPatternElement.ActivePatternElementData.StateData.GetColors();
                var colorItemsData = from x in DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.TableColorViewModel.Items
                                     where stateColors.Contains(x.Key)
                                     select x;
                bool isShapeElement = false /* other version: daPatternElement.ActivePatternElementData.MetaData.Source
                                      == PatternElementSource.Shapes (no such source here) */;
                foreach (ITableItemColorViewModel item in colorItemsData)
                {
                    var replaceColorItem = new ReplaceColorItem(
                        item.DataItem, DrawingAttributeKind.Color, isShapeElement);
                    // Subscribes each new item so that a change of its new colour raises Changed
                    // with the Colors kind.
                    replaceColorItem.NewColorItemChanged += this.ReplaceColorItem_NewColorItemChanged;
                    colorItems.Add(replaceColorItem);
                }

                // Unsubscribes the previous items after the new ones are built, so replaced items
                // no longer raise Changed.
                foreach (IReplaceColorItem replaceColorItem in this.AvailableReplaceColors)
                {
                    replaceColorItem.NewColorItemChanged -= this.ReplaceColorItem_NewColorItemChanged;
                }
            }

            this.availableReplaceColors = colorItems;
            // Both notifications are needed because IsAnyColorToReplace is computed from the list
            // that was just swapped.
            this.OnAutoPropertyChanged(nameof(this.AvailableReplaceColors));
            this.OnAutoPropertyChanged(nameof(this.IsAnyColorToReplace));
        }

        /// <summary>
        /// Sets every current item's new colour to itemColor, or back to its own old colour when
        /// itemColor is null. Does nothing when daPatternElement is null, and raises no
        /// property-change notification itself.
        /// </summary>
        public void SetReplaceColorItems(IDrawingAttributePatternElement daPatternElement, [CanBeNull] ITableItemRefColor itemColor)
        {
            if (daPatternElement != null)
            {
                foreach (IReplaceColorItem replaceColorItem in this.availableReplaceColors)
                {
                    replaceColorItem.NewColorTableItem = itemColor ?? replaceColorItem.OldColorTableItem;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>Fires the global attribute changed event.</summary>
        /// <param name="kind">The kind that has changed.</param>
        protected void FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode kind)
        {
            // Every Changed event goes through here, with this instance as sender and the kind
            // wrapped in the event arguments.
            this.changedEvent.FireEvent(this, new EventArgs<GlobalStatusInsertMode>(kind));
        }

        #endregion

        #region Other Events Handlers

        /// <summary>
        /// Forwards any item's colour change as a Colors-kind Changed event; the key carried in the
        /// argument is not used.
        /// </summary>
        private void ReplaceColorItem_NewColorItemChanged(object sender, EventArgs<Key16> e)
        {
            this.FireGlobalStatusInsertModeChanged(GlobalStatusInsertMode.Colors);
        }

        #endregion
    }

    internal class DrawingAttributeInsideOutsideForm : IDrawingAttributeInsideOutsideForm
    {
        #region Fields

        /// <summary>Stores the value passed in the constructor.</summary>
        private bool isInsideForm;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// A parameterless instance starts as inside form.
        /// </summary>
        public DrawingAttributeInsideOutsideForm()
            : this(true)
        {
        }

        public DrawingAttributeInsideOutsideForm(bool isInside)
        {
            this.SetInsideForm(isInside);
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public bool IsInsideForm
        {
            get
            {
                return this.isInsideForm;
            }
        }

        /// <inheritdoc />
        public bool IsOutsideForm
        {
            get
            {
                return !this.isInsideForm;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Sets the object to inside form or the opposite – outside form.</summary>
        /// <param name="isInside">A value indicating whether the inside form is active.</param>
        public void SetInsideForm(bool isInside)
        {
            // A single field backs both IsInsideForm and IsOutsideForm, so the two are always
            // opposite.
            this.isInsideForm = isInside;
        }

        /// <inheritdoc />
        public object Clone()
        {
            // Shallow copy of the single flag.
            return this.MemberwiseClone();
        }

        #endregion
    }

    [DebuggerDisplay("JacquardAttribute = [PictureSide={PictureSide}")]
    internal class DrawingAttributeJacquard : DrawingAttributeKnittingElement, IDrawingAttributeJacquard
    {
        #region Public Methods and Operators

        /// <inheritdoc />
        public object Clone()
        {
            // Shallow copy: the clone shares the host reference with the original.
            return this.MemberwiseClone();
        }

        #endregion

        #region Properties and Indexers

        /// <inheritdoc/>
        public JacquardPictureSide PictureSide { get; set; }

        #endregion
    }

    /// <summary>
    /// Base for attributes that read region data from a module region host. Its accessors return
    /// null or zero when no host is set, rather than throwing.
    /// </summary>
    internal class DrawingAttributeKnittingElement : ViewModelBase, IDrawingAttributeKnittingElement
    {
        #region Fields

        /// <summary>Stores the value for <see cref="ModuleRegionHost"/>.</summary>
        private IModuleRegionHost moduleRegionHost;

        #endregion

        #region Properties and Indexers

        /// <inheritdoc/>
        public ModuleRegionKind KindOfSelectedRegion
        {
            get
            {
                // Falls back to zero when there is no host. Module and MetaData are read without
                // null checks once a host exists.
                return this.ModuleRegionHost?.Module.MetaData.ActiveRegionKind ?? 0;
            }
        }

        /// <inheritdoc/>
        public virtual IModuleRegionHost ModuleRegionHost
        {
            get
            {
                return this.moduleRegionHost;
            }

            // Ignores the same instance and raises no property-change notification. Derived
            // classes that must react to a new host override this setter.
            set
            {
                if (ReferenceEquals(this.moduleRegionHost, value))
                {
                    return;
                }

                this.moduleRegionHost = value;
            }
        }

        /// <inheritdoc />
        public virtual IRegionizedModuleData ActiveRegionizedDesignModuleData
        {
            get
            {
                // Null when no host is set; otherwise, the host supplies its active regionized
                // design module.
                return this.ModuleRegionHost?.GetActiveRegionizedDesignModule();
            }
        }

        /// <inheritdoc/>
        public IRegionizedModuleData GetRegionizedKnittingElement()
        {
            // Looks up the region matching KindOfSelectedRegion; null when no host is set.
            return this.ModuleRegionHost?.GetRegionizedModule(this.KindOfSelectedRegion);
        }

        /// <inheritdoc/>
        public void RefreshInsertControlProperties(bool silent = true)
        {
        }

        #endregion
    }

    /// <summary>
    /// Wraps a repetition helper and forwards the host, the repetition factor, the dimension and
    /// the change event to it, adding property-change notifications around the forwarded calls.
    /// </summary>
    internal class DrawingAttributeKnittingElementRepetition : DrawingAttributeKnittingElement, IDrawingAttributeKnittingElementRepetition
    {
        #region Constructors and Destructors

        public DrawingAttributeKnittingElementRepetition()
        {
            // The helper is created once here and the property is get-only, so the members below
            // use it without null checks.
            this.DrawingAttributeRepetitionKnittingElement = new DrawingAttributeRepetitionKnittingElement();
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Gets the interface instance that provides the properties and methodss for repetition the knitting elements.
        /// </summary>
        private DrawingAttributeRepetitionKnittingElement DrawingAttributeRepetitionKnittingElement { get; }

        /// <summary>Gets or sets the module region host.</summary>
        /// <value>The module region host.</value>
        public override IModuleRegionHost ModuleRegionHost
        {
            get
            {
                return base.ModuleRegionHost;
            }

            set
            {
                // Assigns the base first, then hands the same host to the helper, keeping both on
                // one host.
                if (ReferenceEquals(base.ModuleRegionHost, value))
                {
                    return;
                }

                base.ModuleRegionHost = value;

                this.DrawingAttributeRepetitionKnittingElement.ModuleRegionHost = value;
            }
        }

        public override IRegionizedModuleData ActiveRegionizedDesignModuleData
        {
            get
            {
                // Returns the helper's module with repetitions instead of the host's active design
                // module, which the base property would return.
                return this.DrawingAttributeRepetitionKnittingElement?.RegionizedModuleWithRepetitions;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is a repetition in X.
        /// </summary>
        public bool IsRepetitionX
        {
            get
            {
                return this.DrawingAttributeRepetitionKnittingElement.IsRepetitionX;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is a repetition in Y.
        /// </summary>
        public bool IsRepetitionY
        {
            get
            {
                return this.DrawingAttributeRepetitionKnittingElement.IsRepetitionY;
            }
        }

        /// <summary>
        /// Gets or sets the number the border should be repeated in a pattern. This may result in a high number of elements in the module!
        /// </summary>
        public Position<int> RepetitionFactor
        {
            get
            {
                return this.DrawingAttributeRepetitionKnittingElement.RepetitionFactor;
            }

            set
            {
                // Announces X and Y as well as the pair, since both are read from the same stored
                // factor.
                if (this.DrawingAttributeRepetitionKnittingElement.RepetitionFactor == value)
                {
                    return;
                }

                this.DrawingAttributeRepetitionKnittingElement.RepetitionFactor = value;
                this.OnPropertyChanged(() => this.RepetitionFactorX);
                this.OnPropertyChanged(() => this.RepetitionFactorY);
                this.OnAutoPropertyChanged();
            }
        }

        public int RepetitionFactorX
        {
            get
            {
                return this.DrawingAttributeRepetitionKnittingElement.RepetitionFactorX;
            }

            set
            {
                if (this.RepetitionFactorX == value)
                {
                    return;
                }

                // Rebuilds the pair while keeping the current Y, and routes through
                // RepetitionFactor so its equality check and three notifications apply. Example:
                // with factor (2,3), setting X to 4 stores (4,3).
                this.RepetitionFactor = new Position<int>(value, this.RepetitionFactorY);
            }
        }

        public int RepetitionFactorY
        {
            get
            {
                return this.DrawingAttributeRepetitionKnittingElement.RepetitionFactorY;
            }

            set
            {
                if (this.RepetitionFactorY == value)
                {
                    return;
                }

                // Mirrors the X setter: keeps the current X and replaces Y. For example, (2,3)
                // with Y set to 5 becomes (2,5).
                this.RepetitionFactor = new Position<int>(this.RepetitionFactorX, value);
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs wehn the repetition factor has changed.
        /// </summary>
        public event EventHandler ChangedRepetitionFactor
        {
            add
            {
                // Subscriptions go straight to the helper, so handlers are raised by the helper's
                // own event.
                this.DrawingAttributeRepetitionKnittingElement.ChangedRepetitionFactor += value;
            }

            remove
            {
                this.DrawingAttributeRepetitionKnittingElement.ChangedRepetitionFactor -= value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Sets the base dimension of the knitting elements in the repetition, for calculating the repetitions <see
        /// cref="RepetitionFactor"/>.</summary>
        /// <param name="dimension">The dimension.</param>
        public void SetDimension(Dimension<int> dimension)
        {
            // The factor may change with the dimension, so all three factor properties are
            // announced even though no factor setter ran.
            this.DrawingAttributeRepetitionKnittingElement.SetDimension(dimension);

            this.OnPropertyChanged(() => this.RepetitionFactor);
            this.OnPropertyChanged(() => this.RepetitionFactorX);
            this.OnPropertyChanged(() => this.RepetitionFactorY);
        }

        public void CalculateAndSetRepetitionElement()
        {
            // Delegates to the helper and raises no property-change notification here.
            this.DrawingAttributeRepetitionKnittingElement.CalculateAndSetRepetitionElement();
        }
        #endregion
    }

    internal class DrawingAttributeModuleArrangementElement : IDrawingAttributeModuleArrangementElement
    {
        #region Properties and Indexers

        /// <inheritdoc/>
        public IModuleArrangementData ModuleArrangeElement { get; set; }

        #endregion
    }

    internal class DrawingAttributeNdTransparency : IDrawingAttributeNdTransparency
    {
    }

    /// <summary>
    /// Holds a front and rear needle-action pair plus a delete flag; the front and rear properties
    /// read from the stored pair.
    /// </summary>
    internal class DrawingAttributeNeedleActions : IDrawingAttributeNeedleActions
    {
        private NeedleActionIds needleActionIds;

        /// <summary>
        /// Leaves needleActionIds unset until SetNeedleActionIds is called; the hash code treats an
        /// unset value as zero.
        /// </summary>
        public DrawingAttributeNeedleActions()
        {
        }

        public DrawingAttributeNeedleActions(NeedleActionIds naIds)
        {
            this.SetNeedleActionIds(naIds);
        }

        /// <summary>
        /// Shallow copy of the stored pair and the delete flag.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public NeedleActionIds NeedleActionIds
        {
            get
            {
                return this.needleActionIds;
            }
        }

        public NeedleActionId NeedleActionFront
        {
            get
            {
                return this.needleActionIds.Front;
            }
        }

        public NeedleActionId NeedleActionRear
        {
            get
            {
                return this.needleActionIds.Rear;
            }
        }

        public bool DoDelete { get; set; }

        public void SetNeedleActionIds(NeedleActionIds naIds)
        {
            // Replaces the pair as a whole; NeedleActionFront and NeedleActionRear reflect it on
            // their next read.
            this.needleActionIds = naIds;
        }

        public override bool Equals(object value)
        {
            if (value == null)
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            // Requires an exact type match, so a derived instance never compares equal.
            if (value.GetType() != typeof(DrawingAttributeNeedleActions))
            {
                return false;
            }

            return this.Equals((DrawingAttributeNeedleActions)value);
        }

        public bool Equals(DrawingAttributeNeedleActions other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ReferenceEquals(other.NeedleActionIds, this.NeedleActionIds) && other.DoDelete.Equals(this.DoDelete);
        }

        public override int GetHashCode()
        {
            // Multiplies the pair's hash by 397 and XORs the delete flag's hash; an unset pair
            // contributes zero.
            return ((this.needleActionIds != null ? this.needleActionIds.GetHashCode() : 0) * 397)
                   ^ this.DoDelete.GetHashCode();
        }
    }
}
