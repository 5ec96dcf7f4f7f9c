using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.PatternProject;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.Base
{
    /// <summary>
    /// Base view model for table controls that handle a global state
    /// </summary>
    public abstract class TableBaseControlViewModel<TDataTableItem> : TableBaseControlViewModel where TDataTableItem : ITableItemRefBase

    {
        #region Fields

        private bool isDefaultGlobalStateActive;

        private bool isDefaultGlobalStateRearActive;

        private bool isRemoveGlobalStatusActive;

        private bool isRemoveGlobalStatusRearActive;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the command when pressing the button for the default global state of the front side
        /// </summary>
        public ActionCommand GlobalStateDefaultCommand {
            get;
        }

        /// <summary>
        /// Gets the command when pressing the button to delete the global state of the front side
        /// </summary>
        public ActionCommand GlobalStateDeleteCommand {
            get;
        }

        /// <summary>
        /// Gets the command when pressing the button for the default global state of the rear side
        /// </summary>
        public ActionCommand GlobalStateRearDefaultCommand {
            get;
        }

        /// <summary>
        /// Gets the command when pressing the button to delete the global state of the rear side
        /// </summary>
        public ActionCommand GlobalStateRearDeleteCommand {
            get;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the global state of the front side is default
        /// </summary>
        public bool IsDefaultGlobalStateActive {
            get {
                return this.isDefaultGlobalStateActive;
            }
            set {
                // The value is compared first, so change notification fires only on an actual
                // change.
                if (this.IsDefaultGlobalStateActive != value) {
                    this.isDefaultGlobalStateActive = value;
                    this.OnAutoPropertyChanged(nameof(this.IsDefaultGlobalStateActive));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the global state of the rear side is default
        /// </summary>
        public bool IsDefaultGlobalStateRearActive {
            get {
                return this.isDefaultGlobalStateRearActive;
            }
            set {
                if (this.IsDefaultGlobalStateRearActive != value) {
                    this.isDefaultGlobalStateRearActive = value;
                    this.OnAutoPropertyChanged(nameof(this.IsDefaultGlobalStateRearActive));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the global state of the front side is remove
        /// </summary>
        public bool IsRemoveGlobalStatusActive {
            get {
                return this.isRemoveGlobalStatusActive;
            }
            set {
                if (this.IsRemoveGlobalStatusActive != value) {
                    this.isRemoveGlobalStatusActive = value;
                    this.OnAutoPropertyChanged(nameof(this.IsRemoveGlobalStatusActive));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the global state of the rear side is remove
        /// </summary>
        public bool IsRemoveGlobalStatusRearActive {
            get {
                return this.isRemoveGlobalStatusRearActive;
            }
            set {
                if (this.IsRemoveGlobalStatusRearActive != value) {
                    this.isRemoveGlobalStatusRearActive = value;
                    this.OnAutoPropertyChanged(nameof(this.IsRemoveGlobalStatusRearActive));
                }
            }
        }

        /// <summary>
        /// Each access resolves the instance again from the dependency injection factory.
        /// </summary>
        internal static IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// Gets or sets a value indicating whether global status changes shall be ignored
        /// </summary>
        protected bool IgnoreGlobalStatusChange { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        protected TableBaseControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) : base(patternProjectDataViewModel) {
            this.GlobalStateDefaultCommand = new ActionCommand(this.OnGlobalStateDefaultCommandExecute);

            this.GlobalStateRearDefaultCommand = new ActionCommand(this.OnGlobalStateRearDefaultCommandExecute);

            this.GlobalStateDeleteCommand = new ActionCommand(this.OnGlobalStateDeleteCommandExecute);

            this.GlobalStateRearDeleteCommand = new ActionCommand(this.OnGlobalStateRearDeleteCommandExecute);

            // The handler stays registered on the shared drawing attributes for as long as that
            // collection holds it. This class never detaches it.
            GlobalStatus.DrawingAttributes.Changed += this.OnDrawingAttributesChanged;
        }

        internal abstract TableKind GetTableKind();

        /// <summary>
        /// This clears the panel content when no usable stored attribute exists for the synced side
        /// or sides.
        /// </summary>
        protected abstract void ResetGlobalStatus();

        /// <summary>
        /// This overload takes both sides. The shown sync logic never calls it.
        /// </summary>
        protected abstract void UpdateGlobalStatus(TDataTableItem globalStatusContentFront, TDataTableItem globalStatusContentRear);

        protected abstract void UpdateGlobalStatusFront(TDataTableItem globalStatusContentFront);

        protected abstract void UpdateGlobalStatusRear(TDataTableItem globalStatusContentRear);

        protected abstract void UpdateGlobalStatus(TDataTableItem globalStatusContentFront);

        /// <summary>
        /// This is called when the stored front attribute is a list of table items.
        /// </summary>
        protected abstract void UpdateGlobalStatus(IList<TDataTableItem> globalStatusContent);

        /// <summary>
        /// Method to synchronize global status with item content
        /// </summary>
        protected void SyncGlobalStatusToItems() {
            // The front kind is derived from the table kind. GetDrawingAttributeRearKind may
            // return the same kind.
            var drawingAttributeKindFront = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(this.GetTableKind());

            var drawingAttributeKindRear = this.GetDrawingAttributeRearKind();

            // This is true when the rear kind differs from the front kind, so the first branch
            // handles a table with separate front and rear sides and the else branch handles a
            // single shared kind.
            var isRearKindEqualFrontKind = drawingAttributeKindFront != drawingAttributeKindRear;

            GlobalStatus.DrawingAttributes.TryGetValue(drawingAttributeKindFront, out var drawingAttributeFront);

            if (isRearKindEqualFrontKind) {
                GlobalStatus.DrawingAttributes.TryGetValue(drawingAttributeKindRear, out var drawingAttributeRear);

                // The reset runs before the per-side updates, so a side that still holds a table
                // item overwrites the reset content afterwards. If either side holds no table
                // item, the panel content starts from the reset state.
                if (drawingAttributeFront is not TDataTableItem || drawingAttributeRear is not TDataTableItem) {
                    this.ResetGlobalStatus();
                }

                if (drawingAttributeFront is TDataTableItem drawingAttributeTableItemFront) {
                    this.UpdateGlobalStatusFront(drawingAttributeTableItemFront);
                }
                else {
                    // Without a table item, the front flags mirror whether the stored attribute is
                    // the default marker or the delete marker. A missing value (TryGetValue
                    // failing) leaves both flags false.
                    this.IsDefaultGlobalStateActive = (drawingAttributeFront as IDrawingAttribute.IDrawingAttributeDefault != null);
                    this.IsRemoveGlobalStatusActive = (drawingAttributeFront as IDrawingAttribute.IDrawingAttributeDelete != null);

                    // For a control data attribute whose own kind maps back to this table's front
                    // kind, the IsAuto value replaces the delete flag set just above. This check
                    // must stay after the two flag assignments, or it would be overwritten.
                    if (drawingAttributeFront is IControlDataBase drawingAttribute && GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(drawingAttribute.Kind) == drawingAttributeKindFront) {
                        this.IsRemoveGlobalStatusActive = drawingAttribute.IsAuto;
                    }
                }

                if (drawingAttributeRear is TDataTableItem drawingAttributeTableItemRear) {
                    this.UpdateGlobalStatusRear(drawingAttributeTableItemRear);
                }
                else {
                    this.IsDefaultGlobalStateRearActive = (drawingAttributeRear as IDrawingAttribute.IDrawingAttributeDefault != null);
                    this.IsRemoveGlobalStatusRearActive = (drawingAttributeRear as IDrawingAttribute.IDrawingAttributeDelete != null);

                    if (drawingAttributeRear is IControlDataBase drawingAttribute && GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(drawingAttribute.Kind) == drawingAttributeKindFront) {
                        this.IsRemoveGlobalStatusRearActive = drawingAttribute.IsAuto;
                    }
                }
            }
            else {
                if (drawingAttributeFront is TDataTableItem drawingAttributeTableItemFront) {
                    this.UpdateGlobalStatus(drawingAttributeTableItemFront);
                }
                else if (drawingAttributeFront is List<TDataTableItem> drawingAttribute) {
                    this.UpdateGlobalStatus(drawingAttribute);
                }
                else {
                    this.ResetGlobalStatus();
                }

                // The flags are set after the content update in every case, including when the
                // content was reset. The panel buttons therefore always reflect the stored front
                // attribute.
                this.IsDefaultGlobalStateActive = (drawingAttributeFront as IDrawingAttribute.IDrawingAttributeDefault != null);
                this.IsRemoveGlobalStatusActive = (drawingAttributeFront as IDrawingAttribute.IDrawingAttributeDelete != null);

                if (drawingAttributeFront is IControlDataBase drawingAttributeControl && GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(drawingAttributeControl.Kind) == drawingAttributeKindFront) {
                    this.IsRemoveGlobalStatusActive = drawingAttributeControl.IsAuto;
                }
            }
        }

        /// <summary>
        /// The rear kind starts as the front kind. Only the three global state table kinds map to a
        /// separate rear kind, so other tables get front equal to rear and take the single-sided
        /// path in SyncGlobalStatusToItems.
        /// </summary>
        private DrawingAttributeKind GetDrawingAttributeRearKind() {
            var drawingAttributeKindRear = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(this.GetTableKind());

            switch (this.GetTableKind()) {
                // other version: TableKind.PerforationGlobalState (no such kind here)
                // case TableKind.PerforationGlobalState:
                //     drawingAttributeKindRear = DrawingAttributeKind.GlobalState2;
                //     break;

                // other version: TableKind.PerfDistTableGlobalState (no such kind here)
                // case TableKind.PerfDistTableGlobalState:
                //     drawingAttributeKindRear = DrawingAttributeKind.PerfDistTableGlobalState2;
                //     break;

                // other version: TableKind.TectoningGlobalState (no such kind here)
                // case TableKind.TectoningGlobalState:
                //     drawingAttributeKindRear = DrawingAttributeKind.TectoningGlobalState2;
                //     break;
            }
            return drawingAttributeKindRear;
        }

        /// <summary>
        /// Handles the change of a drawing attribute
        /// </summary>
        private void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e) {
            // Subclasses set IgnoreGlobalStatusChange while they write attributes themselves, so
            // their own change does not trigger a resync of the panel.
            if (this.IgnoreGlobalStatusChange == false) {
                var drawingAttributeKindFront = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(this.GetTableKind());

                var drawingAttributeKindRear = this.GetDrawingAttributeRearKind();

                // Only changes to this table's front or rear kind trigger a resync. Changes to
                // other kinds are ignored.
                if (drawingAttributeKindFront == e.Argument || drawingAttributeKindRear == e.Argument) {
                    this.SyncGlobalStatusToItems();
                }
            }
        }

        private void OnGlobalStateDefaultCommandExecute() {
            var drawingAttributeKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(this.GetTableKind());

            // Storing the default marker under the front kind raises the Changed event, which
            // resyncs flags and content through OnDrawingAttributesChanged unless changes are
            // ignored.
            GlobalStatus.DrawingAttributes.Add(drawingAttributeKind, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDefault>());
        }

        private void OnGlobalStateDeleteCommandExecute() {
            var drawingAttributeKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(this.GetTableKind());

            // Storing the delete marker under the front kind. The flag update comes back through
            // the Changed event, not from this method.
            GlobalStatus.DrawingAttributes.Add(drawingAttributeKind, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
        }

        private void OnGlobalStateRearDefaultCommandExecute() {
            var drawingAttributeKind = this.GetDrawingAttributeRearKind();

            // The rear command writes to the rear kind. For tables without a separate rear kind,
            // this is the same as the front kind.
            GlobalStatus.DrawingAttributes.Add(drawingAttributeKind, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDefault>());
        }

        private void OnGlobalStateRearDeleteCommandExecute() {
            var drawingAttributeKind = this.GetDrawingAttributeRearKind();

            // The delete marker for the rear kind. As with the other commands, the flags follow
            // from the resulting Changed event.
            GlobalStatus.DrawingAttributes.Add(drawingAttributeKind, DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
        }

        #endregion Methods
    }
}
