/*
 * Presents one multi-system color table entry to the UI, exposing the six color keys, the knitting
 * cycle and the description of the wrapped data item. Each edit runs inside a transaction through
 * TransactionManagerHelper, and the data item's TableItemChanged event feeds OnTableItemChanged.
 * That handler raises the matching PropertyChanged notifications and clears cached color lookups.
 * It then forwards the change both to this item's ItemChanged subscribers and to the parent
 * table's FireItemChangeEvent. Color view models are looked up lazily in the project's color table
 * (parent of the parent) and cached until their key changes or Cleanup runs.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef
{
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.Base.Table.TableItem;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using TranslationManager = Phx.Translation.TranslationManager;

    /// <summary>
    /// The debugger shows the DebuggerDisplay string, which ToString also returns.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemMultiSystemColorViewModel : TableItemRefBaseViewModel<TableMultiSystemColorViewModel, ITableItemRefMultiSystemColor>, ITableItemMultiSystemColorViewModel
    {
        /// <summary>
        /// Cached result of the Color1ViewModel lookup; OnTableItemChanged resets it to null when
        /// Color1Key changes, so the next get searches again. The five fields below follow the same
        /// rule for their own key.
        /// </summary>
        private ITableItemColorViewModel color1ViewModel;

        private ITableItemColorViewModel color2ViewModel;

        private ITableItemColorViewModel color3ViewModel;

        private ITableItemColorViewModel color4ViewModel;

        private ITableItemColorViewModel color5ViewModel;

        private ITableItemColorViewModel color6ViewModel;

        /// <summary>
        /// Cached color table entry whose key equals this item's own Key; reset when the Key
        /// property of the data item changes.
        /// </summary>
        private ITableItemColorViewModel tableItemColorViewModel;

        /// <summary>
        /// The item changed ui weak event. (TableItemRefMultiSystemColorProperties)
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The subscription made here stays until Cleanup removes it, so Cleanup must run before
        /// the view model is dropped.
        /// </summary>
        public TableItemMultiSystemColorViewModel(TableMultiSystemColorViewModel parentViewModel, ITableItemRefMultiSystemColor tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Every property change on the data item is routed through OnTableItemChanged, which
            // raises PropertyChanged and the ItemChanged events.
            this.DataItem.TableItemChanged += this.OnTableItemChanged;
        }

        /// <summary>
        /// Gets DebuggerDisplayHandle
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemMultiSystemColorViewModel)} {"Key"} : {this.Key.Key} \t";

        /// <summary>
        /// Gets the IndicatorText.     NOTE -this is for consistency
        /// </summary>
        public string IndicatorText
        {
            // Always empty; this entry type has no indicator text.
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the Index.
        /// </summary>
        public ushort Index
        {
            // Derived from the item's key rather than stored in the data item.
            get { return this.Key.GetMultiSystemColorNumber(); }
        }

        /// <summary>
        /// Gets or sets the Color1Key.
        /// </summary>
        public Key16 Color1Key
        {
            // Read straight from the data item, so it always reflects the current model value.
            get
            {
                return this.DataItem.Color1Key;
            }
            // The setter raises no PropertyChanged itself; the notification and the reset of the
            // cached Color1ViewModel come from OnTableItemChanged when the data item reports the
            // change. The other five key setters work the same way.
            set
            {
                // Assigning the current key again is skipped, so no empty transaction is recorded.
                if (!this.Color1Key.Equals(value))
                {
                    // The write runs inside a transaction tagged with AddColor1KeyId, grouping it
                    // under that id for the transaction manager.
                    TransactionManagerHelper.UseTransaction(
                                                            TransactionId.AddColor1KeyId,
                                                            () => this.DataItem.Color1Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Color2Key.
        /// </summary>
        public Key16 Color2Key
        {
            get
            {
                return this.DataItem.Color2Key;
            }
            set
            {
                if (!this.Color2Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                                                            TransactionId.AddColor2KeyId,
                                                            () => this.DataItem.Color2Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Color3Key.
        /// </summary>
        public Key16 Color3Key
        {
            get
            {
                return this.DataItem.Color3Key;
            }
            set
            {
                if (!this.Color3Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                                                            TransactionId.AddColor3KeyId,
                                                            () => this.DataItem.Color3Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Color4Key.
        /// </summary>
        public Key16 Color4Key
        {
            get
            {
                return this.DataItem.Color4Key;
            }
            set
            {
                if (!this.Color4Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                                                            TransactionId.AddColor4KeyId,
                                                            () => this.DataItem.Color4Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Color5Key.
        /// </summary>
        public Key16 Color5Key
        {
            get
            {
                return this.DataItem.Color5Key;
            }
            set
            {
                if (!this.Color5Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddColor5KeyId, () => this.DataItem.Color5Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Color6Key.
        /// </summary>
        public Key16 Color6Key
        {
            get
            {
                return this.DataItem.Color6Key;
            }
            set
            {
                if (!this.Color6Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddColor6KeyId, () => this.DataItem.Color6Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the Color1ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color1ViewModel
        {
            // Lazy lookup: the first get searches the color table for the entry whose key equals
            // Color1Key and caches it. If no entry matches, FirstOrDefault yields null, nothing is
            // cached, and each later get searches again.
            get
            {
                if (this.color1ViewModel == null)
                {
                    this.color1ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color1Key));
                }

                return this.color1ViewModel;
            }
        }

        /// <summary>
        /// Gets the Color2ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color2ViewModel
        {
            get
            {
                if (this.color2ViewModel == null)
                {
                    this.color2ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color2Key));
                }

                return this.color2ViewModel;
            }
        }

        /// <summary>
        /// Gets the Color3ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color3ViewModel
        {
            get
            {
                if (this.color3ViewModel == null)
                {
                    this.color3ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color3Key));
                }

                return this.color3ViewModel;
            }
        }

        /// <summary>
        /// Gets the Color4ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color4ViewModel
        {
            get
            {
                if (this.color4ViewModel == null)
                {
                    this.color4ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color4Key));
                }

                return this.color4ViewModel;
            }
        }

        /// <summary>
        /// Gets the Color5ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color5ViewModel
        {
            get
            {
                if (this.color5ViewModel == null)
                {
                    this.color5ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color5Key));
                }

                return this.color5ViewModel;
            }
        }

        /// <summary>
        /// Gets the Color6ViewModel.
        /// </summary>
        public ITableItemColorViewModel Color6ViewModel
        {
            get
            {
                if (this.color6ViewModel == null)
                {
                    this.color6ViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Color6Key));
                }

                return this.color6ViewModel;
            }
        }

        /// <summary>
        /// Gets the ColorKeys.
        /// </summary>
        public IEnumerable<Key16> ColorKeys
        {
            get
            {
                return this.DataItem.ColorKeys;
            }
        }

        /// <summary>
        /// Gets the MultiSystemColorName.
        /// </summary>
        public string MultiSystemColorName
        {
            // Built from the key, like Index, so it changes only when the key changes.
            get { return this.Key.GetMultiSystemColorName(); }
        }

        /// <summary>
        /// Gets the ToolTipInfo.
        /// </summary>
        public string ToolTipInfo
        {
            // Two lines of text: the color name, then a translated note on whether the cycle is
            // even or optimized. For example, with MultiSystemKnitting set to Even, the second
            // line is the text for the ColorSelectionControl_MultiSystemEvenSystemCycle key, and
            // any value other than Even gives the optimized text.
            get
            {
                var infoText = this.MultiSystemKnitting == MultiSystem.Even
                                    ? this.Translation["ColorSelectionControl_MultiSystemEvenSystemCycle"].ToString()
                                    : this.Translation["ColorSelectionControl_MultiSystemOptimizedSystemCycle"].ToString();

                return this.Key.GetMultiSystemColorName() + Environment.NewLine + infoText;
            }
        }

        public MultiSystem MultiSystemKnitting
        {
            get => this.DataItem.MultiSystemKnitting;
            set
            {
                // No transaction is recorded when the value is unchanged.
                if (this.MultiSystemKnitting != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditMultiSystemColorDataId, () => this.DataItem.MultiSystemKnitting = value);
                    // ToolTipInfo depends on this value, so bindings on the tooltip are told to
                    // re-read it.
                    this.OnPropertyChanged(() => this.ToolTipInfo);
                }
            }
        }

        /// <summary>
        /// Boolean view of MultiSystemKnitting for a check-box style binding: true means Optimized
        /// and false means Even. If the model holds any other MultiSystem value, the getter returns
        /// false, and setting false does nothing.
        /// </summary>
        public bool IsOptimizedSequence
        {
            get => this.DataItem.MultiSystemKnitting == MultiSystem.Optimized;
            set
            {
                if (this.IsOptimizedSequence != value)
                {
                    if (value)
                    {
                        TransactionManagerHelper.UseTransaction(TransactionId.EditMultiSystemColorDataId, () => this.DataItem.MultiSystemKnitting = MultiSystem.Optimized);
                    }
                    else
                    {
                        TransactionManagerHelper.UseTransaction(TransactionId.EditMultiSystemColorDataId, () => this.DataItem.MultiSystemKnitting = MultiSystem.Even);
                    }

                    // Both the tooltip and this property must be re-read after the cycle changes.
                    this.OnPropertyChanged(() => this.ToolTipInfo);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string Description
        {
            // The stored description is a translation id; the getter returns the translated text
            // for it.
            get => TranslationManager.GetTextByGID(this.DataItem.Description);
            set
            {
                // The comparison is against the translated text, so setting the text already
                // displayed starts no transaction.
                if (this.Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditMultiColorProjectDescriptionId, () => this.DataItem.Description = value);
                }
            }
        }

        /// <inheritdoc />
        public override int CompareTo(object obj)
        {
            // Items of this type are ordered by the numeric difference of their key values. For
            // example, keys 5 and 3 give 2, so the first sorts after the second. Any other object
            // falls back to the base comparison.
            return obj is TableItemMultiSystemColorViewModel tableItemMultiSystemColorViewModel ? this.Key.Key - tableItemMultiSystemColorViewModel.Key.Key : base.CompareTo(obj);
        }

        /// <summary>
        /// Occurs when [item changed].
        /// </summary>
        /// <argument sender="TableItemMultiSystemColorViewModel" e="TableItemRefMultiSystemColorProperties" type="EventHandler{EventArgs{TableItemRefMultiSystemColorProperties}}" />
        public event EventHandler<EventArgs<TableItemRefMultiSystemColorProperties>> ItemChanged
        {
            // Handlers are held by UiWeakEvent rather than by a normal delegate field, and Cleanup
            // clears them.
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Gets the TableItemColorViewModel.
        /// </summary>
        public ITableItemColorViewModel TableItemColorViewModel
        {
            // Same lazy lookup as Color1ViewModel, but it matches this item's own Key against the
            // color table. CanRemoveItem in the table view model reads this entry's IsReferenced
            // flag.
            get
            {
                if (this.tableItemColorViewModel == null)
                {
                    this.tableItemColorViewModel = this.ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.Key));
                }

                return this.tableItemColorViewModel;
            }
        }

        /// <summary>
        /// Detaches from the data item and drops all cached lookups and event handlers.
        /// </summary>
        public override void Cleanup()
        {
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.tableItemColorViewModel = null;
            this.color1ViewModel = null;
            this.color2ViewModel = null;
            this.color3ViewModel = null;
            this.color4ViewModel = null;
            this.color5ViewModel = null;
            this.color6ViewModel = null;
            this.itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        /// <summary>
        /// Called when [table item changed].
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefMultiSystemColorProperties> eventArgs)
        {
            // Each key case first announces the key property, then clears the cached lookup and
            // announces the view model property. A bound view then re-reads it and triggers a
            // fresh search with the new key. Arguments with no case here still reach the
            // forwarding below.
            switch (eventArgs.Argument)
            {
                case TableItemRefMultiSystemColorProperties.Key:
                    this.OnPropertyChanged(() => this.Key);
                    this.tableItemColorViewModel = null;
                    this.OnPropertyChanged(() => this.TableItemColorViewModel);
                    break;

                // case TableItemRefMultiSystemColorProperties.Detail: (other version)
                //     this.OnPropertyChanged(() => this.MultiSystemKnitting);
                //     this.OnPropertyChanged(() => this.IsOptimizedSequence);
                //     // A change in the knitting cycle changes how the entry's own color is drawn,
                //     // so its brush is rebuilt. This happens only when the color is the concrete
                //     // TableItemColorViewModel type.
                //     if (this.TableItemColorViewModel is TableItemColorViewModel colorViewModel)
                //     {
                //         colorViewModel.UpdateBrush();
                //     }

                //     break;

                case TableItemRefMultiSystemColorProperties.Color1Key:
                    this.OnPropertyChanged(() => this.Color1Key);
                    this.color1ViewModel = null;
                    this.OnPropertyChanged(() => this.Color1ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Color2Key:
                    this.OnPropertyChanged(() => this.Color2Key);
                    this.color2ViewModel = null;
                    this.OnPropertyChanged(() => this.Color2ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Color3Key:
                    this.OnPropertyChanged(() => this.Color3Key);
                    this.color3ViewModel = null;
                    this.OnPropertyChanged(() => this.Color3ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Color4Key:
                    this.OnPropertyChanged(() => this.Color4Key);
                    this.color4ViewModel = null;
                    this.OnPropertyChanged(() => this.Color4ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Color5Key:
                    this.OnPropertyChanged(() => this.Color5Key);
                    this.color5ViewModel = null;
                    this.OnPropertyChanged(() => this.Color5ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Color6Key:
                    this.OnPropertyChanged(() => this.Color6Key);
                    this.color6ViewModel = null;
                    this.OnPropertyChanged(() => this.Color6ViewModel);
                    break;

                case TableItemRefMultiSystemColorProperties.Description:
                    this.OnPropertyChanged(() => this.Description);
                    break;
            }

            // Item-level subscribers are notified first, then the parent table, which re-raises
            // the change with this item attached.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefMultiSystemColorProperties>(eventArgs.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefMultiSystemColorProperties>(eventArgs.Argument));
        }
    }
}
