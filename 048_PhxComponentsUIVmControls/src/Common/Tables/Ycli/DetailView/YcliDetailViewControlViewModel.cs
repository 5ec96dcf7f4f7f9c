/*
 * Shows the yarn carrier values of the selected YCLI table item in a detail table, where the user
 * can add, remove, copy and paste them. UpdateDataSource mirrors the selected node's
 * YarnCarrierCollection into InternalItems as YcliDetailViewWrapperViewModel wrappers, and
 * OnDataSourceChanged keeps that mirror in step with later changes to the node. Changes made
 * through the list go the other way: removals from InternalItems, and the add, remove and paste
 * commands, write to the node inside transactions. CreateColumns builds the column definitions
 * that UpdateColumnVisibility looks up afterwards. ListCollectionView presents InternalItems
 * sorted by carrier number.
 */
#nullable enable

namespace Phx.Components.UI.VmControls.Common.Tables.Ycli.DetailView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Xml.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.ModelFactory.PatternProject;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.Contracts;
    using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
    using Phx.Components.UI.BasicControls.Enums;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.BasicControls.Helpers;
    using Phx.Components.UI.Dialogs.Common.ItemSelection;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.ViewModelFactory.Base.Table.Node;
    using Phx.Components.ViewModelFactory.Base.Table.TableItem;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
    using Phx.Translation;

    /// <summary>
    /// Base class for YCLI detail views (special and normal).
    /// </summary>
    public class YcliDetailViewControlViewModel : TableBaseControlViewModel
    {
        /// <summary>
        /// The List collection view.
        /// </summary>
        private readonly ListCollectionView listCollectionView;

        /// <summary>
        /// The current Yarn Carrier value repository viewmodel.
        /// </summary>
        private TableItemYcliWrapperViewModel? currentItemSource;

        /// <summary>
        /// A value indicating whether the view is enabled (knitting length, etc. completed).
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="YcliDetailViewControlViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="source">The source.</param>
        public YcliDetailViewControlViewModel(TableYcliControlViewModel parentViewModel, TableItemYcliWrapperViewModel source)
            : base(parentViewModel.PatternProjectDataViewModel)
        {
            // The parent is stored first because later steps read the pattern project and machine
            // configuration through it.
            this.ParentViewModel = parentViewModel;

            // Subscribing here means a wrapper removed from InternalItems deletes its value from
            // the node. UpdateDataSource detaches this handler while it swaps sources, so clearing
            // the list there does not delete data.
            this.InternalItems.CollectionChanged += this.OnItemsCollectionChanged;
            this.AddItemCommand = new ActionCommand(this.OnAddItemCommandExecute);
            // The handler's parameter is declared non-nullable, so the null-forgiving operator
            // adapts it to the nullable command signature. A null parameter would fail inside the
            // handler.
            this.RemoveItemCommand = new ActionCommand<IList?>(this.OnRemoveItemCommandExecute!);
            this.CopyCommand = new ActionCommand<IList?>(OnCopyCommandExecute, OnCopyCommandCanExecute);
            this.PasteCommand = new ActionCommand<IList?>(OnPasteCommandExecute, OnPasteCommandCanExecute);
            // GenerateUsedYcCommand can run only while IsEnabled is true. Changing IsEnabled is
            // therefore the way to gate this command.
            this.GenerateUsedYcCommand = new ActionCommand(this.OnGenerateUsedYcCommandExecute, _ => this.IsEnabled);
            this.ClearSelectionOnCurrentDataGridChange = false;

            // Columns must exist before UpdateColumnVisibility runs, because it finds them with
            // First, which throws if a column is missing.
            this.CreateColumns();
            this.UpdateColumnVisibility();
            // InternalItems is filled here, before the collection view is created, so the view
            // wraps a list that already holds the wrappers for the initial source.
            this.UpdateDataSource(source);

            // create collection view (filter - sort)
            this.listCollectionView = new ListCollectionView(this.InternalItems);
            // dummyItem only gives the lambda a typed receiver so Property.NameOf can produce the
            // property path.
            var dummyItem = (YcliDetailViewWrapperViewModel?)null;
            // Sorting by the numeric YarnCarrierNumber keeps carriers in machine order, whatever
            // order the wrappers were added to InternalItems.
            this.listCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf<byte>(() => dummyItem!.ItemViewModel!.YarnCarrierNumber), ListSortDirection.Ascending));
        }

        /// <summary>
        /// Specifies the columns available in this view.
        /// </summary>
        private enum YcliDetailColumns
        {
            /// <summary>
            /// The YC's Name.
            /// </summary>
            Name = 0,

            /// <summary>
            /// The left horizontal position for this YC.
            /// </summary>
            CorrectionValueHorizontalLeft = 1,

            /// <summary>
            /// The right horizontal position for this YC.
            /// </summary>
            CorrectionValueHorizontalRight = 2,

            /// <summary>
            /// The correction of the vertical stitch size.
            /// </summary>
            CorrectionValueVertical = 3,

            /// <summary>
            /// Laying-start variant of the vertical correction. CreateColumns gives it the same
            /// range and format as CorrectionValueVertical.
            /// </summary>
            CorrectionValueVerticalLayingStart = 4,

            /// <summary>
            /// Laying-end variant of the vertical correction, with the same range and format as
            /// CorrectionValueVertical.
            /// </summary>
            CorrectionValueVerticalLayingEnd = 5,

            /// <summary>
            /// The correction of the swing.
            /// </summary>
            CorrectionSwing = 6,

            /// <summary>
            /// Laying-start variant of the swing correction. CreateColumns gives it the same range
            /// as CorrectionSwing.
            /// </summary>
            CorrectionSwingLayingStart = 7,

            /// <summary>
            /// Laying-end variant of the swing correction, with the same range as CorrectionSwing.
            /// </summary>
            CorrectionSwingLayingEnd = 8,

            /// <summary>
            /// The autark speed of carriage.
            /// </summary>
            AutarcicSpeed = 9,
        }

        /// <summary>
        /// Gets the observable collection of Columns to be displayed.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

        /// <summary>
        /// Gets the items of the list.
        /// </summary>
        public ObservableCollection<YcliDetailViewWrapperViewModel> InternalItems { get; } = new ObservableCollection<YcliDetailViewWrapperViewModel>();

        /// <summary>
        /// Opens the carrier selection dialog through OnAddItemCommandExecute. It has no
        /// can-execute check, but the handler expects CurrentItemSource to be set.
        /// </summary>
        public ActionCommand AddItemCommand { get; }

        /// <summary>
        /// Gets the copy command.
        /// </summary>
        /// <value>
        /// The copy command.
        /// </value>
        public ActionCommand<IList?> CopyCommand { get; }

        /// <summary>
        /// Gets the currently selected item;  The source for the listing.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public TableItemYcliWrapperViewModel? CurrentItemSource
        {
            get
            {
                return this.currentItemSource;
            }

            private set
            {
                // The assignment and notification happen only on a real change, so setting the
                // same item again raises no property change.
                if (this.CurrentItemSource != value)
                {
                    // The setter is private: the current item changes only through
                    // UpdateDataSource, which also moves the collection subscriptions.
                    this.currentItemSource = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the generate used yc command.
        /// </summary>
        /// <value>
        /// The generate used YC command.
        /// </value>
        public ActionCommand GenerateUsedYcCommand { get; }

        /// <summary>
        /// Gets the value that indicates whether the view is enabled (knitting length > 0, etc.).
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                // A change raises a property notification. GenerateUsedYcCommand reads this value
                // in its can-execute check.
                if (this.IsEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The sorted view over InternalItems is created once in the constructor and keeps the same
        /// instance when the source changes.
        /// </summary>
        public ListCollectionView ListCollectionView => this.listCollectionView;

        /// <summary>
        /// The owning YCLI table view model, used for pattern project data and machine
        /// configuration.
        /// </summary>
        public TableYcliControlViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the paste command.
        /// </summary>
        /// <value>
        /// The paste command.
        /// </value>
        public ActionCommand<IList?> PasteCommand { get; }

        /// <summary>
        /// Each call builds a new delegate. The delegate throws on a null list and ignores its bool
        /// argument, and its result contains only the entries of the input that are
        /// YcliDetailViewWrapperViewModel instances.
        /// </summary>
        public Func<IList?, bool, IList?> PreviewDeleteItemsProperty
        {
            get
            {
                return (inputItemsToDelete, b) =>
                {
                    var ret = inputItemsToDelete!.OfType<YcliDetailViewWrapperViewModel>().ToList();
                    var finalCollection = ret.ToList();
                    finalCollection.AddRange(ret);
                    return finalCollection;
                };
            }
        }

        /// <summary>
        /// Public entry point for switching the detail list to another table item. All the work is
        /// done by UpdateDataSource.
        /// </summary>
        public void UpdateCurrentItem(TableItemYcliWrapperViewModel tableItemYcliWrapperViewModel)
        {
            this.UpdateDataSource(tableItemYcliWrapperViewModel);
        }

        /// <summary>
        /// Runs OnRemoveItemCommandExecute with the selected rows. Only the
        /// YcliDetailViewWrapperViewModel entries among them are removed.
        /// </summary>
        public ActionCommand<IList?> RemoveItemCommand { get; }

        // refresh visibility of columns according to parent
        internal void UpdateColumnVisibility()
        {
            // This looks up the AutarcicSpeed column, despite the variable name. Both lookups need
            // CreateColumns to have run first.
            var columnCorrectionSwing = this.ColumnsSource.First(itm => (YcliDetailColumns)itm.ColumnIdentification == YcliDetailColumns.AutarcicSpeed);
            var columnCorrectionValueVertical = this.ColumnsSource.First(itm => (YcliDetailColumns)itm.ColumnIdentification == YcliDetailColumns.CorrectionValueVertical);
            // In the template editor both columns are always shown.
            if (IsTemplateEditor is true)
            {
                columnCorrectionSwing.ColumnProperties.IsVisible = true;
                columnCorrectionValueVertical.ColumnProperties.IsVisible = true;
            }
            else
            {
                if (false /* other version: this.ParentViewModel.PatternProjectDataViewModel!.ProjectKind is PatternProjectKind.FrontYCOrder or PatternProjectKind.BackYCOrder */)
                {
                    // if autarc yc type is not supported in machine config => hide these two columns in subtables
                    if (this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel!.MachineDataViewModel!.MachineSupportedYcViewModel!.IsYcTypeAutarc)
                    {
                        columnCorrectionSwing.ColumnProperties.IsVisible = true;
                        columnCorrectionValueVertical.ColumnProperties.IsVisible = true;
                    }
                    else
                    {
                        columnCorrectionSwing.ColumnProperties.IsVisible = false;
                        columnCorrectionValueVertical.ColumnProperties.IsVisible = false;
                    }
                }
                else
                {
                    columnCorrectionSwing.ColumnProperties.IsVisible = true;
                    columnCorrectionValueVertical.ColumnProperties.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Updates the datasource.
        /// </summary>
        /// <param name="source">The source.</param>
        internal void UpdateDataSource(TableItemYcliWrapperViewModel? source)
        {
            // Detaching first lets the old wrappers be removed and the list cleared without
            // OnItemsCollectionChanged turning those removals into deletions on the node.
            this.InternalItems.CollectionChanged -= this.OnItemsCollectionChanged; // deactivate temporarily
            // This block runs only if an item was shown before. It tears down the link to that
            // item before the new one is attached.
            if (this.CurrentItemSource != null)
            {
                // establish source structure (collection)
                this.CurrentItemSource.CurrentNodeViewModel!.YarnCarrierCollection.RemoveCollectionChanged(this.OnDataSourceChanged!);
                // The whole old collection is passed as the removed items, so OnDataSourceChanged
                // removes and cleans up the wrapper of every value still listed.
                this.OnDataSourceChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection));

                // clear filter & sortorder
                if (source == null)
                {
                    // When no new source follows, any wrappers left after the synthetic Remove are
                    // cleared, so the list ends up empty.
                    if (this.InternalItems.Any())
                    {
                        this.InternalItems.Clear();
                    }
                }

                // remove selection in datasource
                if (this.CurrentItemSource.ItemViewModel!.ItemType == TableItemYcliType.Index)
                {
                    this.CurrentItemSource.ParentViewModel?.TableNormalItems?.ClearSelection();
                }
                else
                {
                    this.CurrentItemSource.ParentViewModel?.TableSpecialItems?.ClearSelection();
                }
            }

            // If the same item is passed again, its wrappers were removed above and are rebuilt
            // below.
            this.CurrentItemSource = source;
            if (this.CurrentItemSource != null)
            {
                // establish source structure
                this.OnDataSourceChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.CurrentItemSource.CurrentNodeViewModel!.YarnCarrierCollection));
                // The node collection is subscribed after the initial fill, so from now on only
                // real changes to the node reach OnDataSourceChanged.
                this.CurrentItemSource.CurrentNodeViewModel.YarnCarrierCollection.AddCollectionChanged(this.OnDataSourceChanged!);

                // remove selection in datasource -> otherwise no changeevent
                if (this.CurrentItemSource.ItemViewModel!.ItemType == TableItemYcliType.Index)
                {
                    this.CurrentItemSource.ParentViewModel?.TableNormalItems?.ClearSelection();
                }
                else
                {
                    this.CurrentItemSource.ParentViewModel?.TableSpecialItems?.ClearSelection();
                }
            }

            // The list handler is reattached last, after all the synthetic adds and removes have
            // passed through InternalItems.
            this.InternalItems.CollectionChanged += this.OnItemsCollectionChanged;  // reactivate temporarily deactivated event
        }

        /// <summary>
        /// Gets the copy paste format.
        /// </summary>
        /// <returns>The format.</returns>
        private static string GetCopyPasteFormat()
        {
            // One constant format name is shared by copy, the paste check and paste, so data is
            // pasted only when it was copied from a table of this kind.
            return "TableYcliYarnCarrier";
        }

        /// <summary>
        /// Determines whether [copy command can execute] [the specified parameter].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if [copy command can execute] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnCopyCommandCanExecute(IList? parameter)
        {
            // A null parameter, or a list with no wrapper rows, disables copy. One wrapper row
            // anywhere in the list is enough to enable it.
            if (parameter != null)
            {
                if (parameter.OfType<YcliDetailViewWrapperViewModel>().ToList().Count == 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the selected item to the clip board.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private static void OnCopyCommandExecute(IList? parameter)
        {
            // Other entry types in the selection are skipped, and the wrappers are copied in
            // selection order.
            var list = parameter!.OfType<YcliDetailViewWrapperViewModel>().ToList();
            // Each wrapper's underlying YcliYarnCarrierValue is serialized with
            // CopyPasteFormat.Save. The result is put on the clipboard as a string and parsed
            // again at paste time.
            var stream = new CopyPasteFormat() { Items = list.Select(itm => itm.ItemViewModel!.YcliYarnCarrierValue).ToList() }.Save();

            // because when we have localization, the format name is changed via ContainsData and GetData
            try
            {
                // Clipboard access can throw, for example when the clipboard is held by another
                // process. Any such exception is swallowed, so a failed copy leaves the clipboard
                // unchanged and shows no error.
                Clipboard.SetData(GetCopyPasteFormat(), stream.ToString());
            }
            catch
            {
                // do nothing catch no-data exception
            }
        }

        /// <summary>
        /// Copies data to item.
        /// </summary>
        /// <param name="clipboardItem">The clipboard item.</param>
        /// <param name="wrapperItem">The wrapper item.</param>
        private static void CopyDataItemToItem(IYcliYarnCarrierValue clipboardItem, YcliDetailViewWrapperViewModel wrapperItem)
        {
            // CopyTo writes the clipboard values into the target item's own value object, so the
            // row keeps its identity and only its values change.
            clipboardItem.CopyTo(wrapperItem.ItemViewModel!.YcliYarnCarrierValue);
        }

        /// <summary>
        /// Determines whether [paste command can execute] [the specified parameter].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if [paste command can execute] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        private static bool OnPasteCommandCanExecute(IList? parameter)
        {
            // Paste needs at least one wrapper row to receive values and clipboard data in the
            // shared format. Otherwise it stays disabled.
            if (parameter!.OfType<YcliDetailViewWrapperViewModel>().ToList().Count == 0)
            {
                return false;
            }

            // because when we have localization, the format name is changed via ContainsData and GetData
            return Clipboard.ContainsData(GetCopyPasteFormat());
        }

        /// <summary>
        /// Pastes the content of the clip board to the selected items.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private static void OnPasteCommandExecute(IList? parameter)
        {
            var list = parameter!.OfType<YcliDetailViewWrapperViewModel>().ToList();
            var copyPasteFormat = new CopyPasteFormat();
            // The clipboard string is parsed back into the element written by
            // OnCopyCommandExecute. If Load rejects it, nothing is changed.
            var stream = YElement.Parse((string)Clipboard.GetData(GetCopyPasteFormat()));
            if (copyPasteFormat.Load(stream))
            {
                // All the row updates share one transaction, which is disposed when the method
                // ends.
                using var transaction = new TransactionUnit(TransactionId.TableYcliSetDetailValues, true);
                var counter = 0;
                foreach (var wrapperViewModelItem in list)
                {
                    // Clipboard items are used in turn and wrap around. With 2 copied items and 5
                    // selected rows, the rows receive items 0, 1, 0, 1, 0.
                    var itemToPaste = copyPasteFormat.Items[counter];
                    counter = counter + 1 < copyPasteFormat.Items.Count ? counter + 1 : 0;
                    CopyDataItemToItem(itemToPaste, wrapperViewModelItem);
                }
            }
        }

        /// <summary>
        /// Offers every carrier slot in the machine's track configuration and creates a node value
        /// for each carrier the user confirms. The method is virtual so derived detail views can
        /// replace this flow.
        /// </summary>
        protected virtual void OnAddItemCommandExecute()
        {
            var isSinglePatternItem = this.CurrentItemSource!.IsSinglePatternItem;
            var dialog = DependencyInjectionFactory.GetInstance<IItemSelectionDialog>();

            // step through all yarn carrier
            Dictionary<string, byte> dict = new();
            var machineYCConfig = this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTrackYcConfigViewModel;
            // Each track starts a block of 4 carrier numbers, and only the first YcCountPerTrack
            // slots of a block are offered. With TrackCount 2 and YcCountPerTrack 3, the numbers
            // are 0, 1, 2, 4, 5, 6.
            for (byte i = 0; i < machineYCConfig.TrackCount; i++)
            {
                var beginYC = i * 4;
                for (byte j = 0; j < machineYCConfig.YcCountPerTrack; j++)
                {
                    var finalYC = (byte)(beginYC + j);
                    var yarnCarrier = (YarnCarrierNames)finalYC;
                    // The enum name is the dictionary key and the 0-based number is its value.
                    // Dictionary.Add throws if two slots give the same name.
                    dict.Add(yarnCarrier.ToString(), finalYC);
                }
            }

            dialog.SelectableItems = dict;
            dialog.Title = TranslationManager.Translation["AddYarnCarrier_ListTitle"].ToString();
            dialog.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            // The dialog is modal over the main window, so the code below runs only after the user
            // closes it.
            dialog.DoModal(Application.Current.MainWindow);
            if (dialog.ExitState == DialogExitState.Ok)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableYcliAddYarnCarrier, () =>
                {
                    // Selected names are parsed back into the enum. A name that does not parse is
                    // skipped.
                    foreach (var selectedName in dialog.SelectedItems!.OfType<string>())
                    {
                        if (Enum.TryParse(selectedName, out YarnCarrierNames yarnCarrier))
                        {
                            // Node values are numbered from 1 while the enum is 0-based, so enum
                            // value 4 becomes carrier number 5. OnGenerateUsedYcCommandExecute
                            // applies the same +1 offset.
                            var nodeToBeDrawn = this.CurrentItemSource!.CurrentNodeViewModel!.NodeItem.CreateValue((byte)(yarnCarrier + 1));
                            // Only Direct items get these defaults: both horizontal corrections
                            // are null, autarkic speed is 200, and every swing and vertical
                            // correction is 0.
                            if (this.CurrentItemSource.ItemViewModel!.ItemType == TableItemYcliType.Direct)
                            {
                                // special yarn carrier had no correction values by default -> so build them by default
                                nodeToBeDrawn.CorrectionValueHorizontalLeft = null;
                                nodeToBeDrawn.CorrectionValueHorizontalRight = null;
                                nodeToBeDrawn.AutarcicSpeed = 200;
                                nodeToBeDrawn.CorrectionSwing = 0;
                                nodeToBeDrawn.CorrectionSwingLayingStart = 0;
                                nodeToBeDrawn.CorrectionSwingLayingEnd = 0;
                                nodeToBeDrawn.CorrectionValueVertical = 0;
                                nodeToBeDrawn.CorrectionValueVerticalLayingStart = 0;
                                nodeToBeDrawn.CorrectionValueVerticalLayingEnd = 0;
                            }
                        }
                    }

                    // After the changes are applied inside the transaction, the item is marked as
                    // not overwritable, even if every selected name was skipped.
                    this.CurrentItemSource!.ItemViewModel!.IsOverwritable = false;
                });
            }

            // Cleanup runs whether the dialog was confirmed or cancelled.
            dialog.Cleanup();
        }

        private void CreateColumns()
        {
            // One decimal for positive and negative values, with the sign written out for
            // negatives. For example, -1.25 shows as "-1.3" (rounded) and 2 shows as "2.0".
            var correctionValueFormat = "0.0;-0.0";
            // Three sections: positive, negative, zero. Positive values and zero show two
            // decimals, while any negative value shows only a "-", so 1.5 shows as "1.50" and -3
            // as "-".
            var speedFormat = "0.00;-;0.00";
            // dummyItem only supplies a typed receiver for the property paths of the bindings
            // below.
            var dummyItem = (YcliDetailViewWrapperViewModel?)null;

            // Name
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(YcliDetailColumns.Name)
            {
                Binding = Property.NameOf<string>(() => dummyItem!.ItemViewModel!.Name),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    TranslationKey = "Table_Ycli_Column_YarnCarrierSintralName_Header",
                    TranslationToolTipKey = "Table_Ycli_Column_YarnCarrierSintralName_ToolTip",
                    SortMemberPath = Property.NameOf<byte>(() => dummyItem!.ItemViewModel!.YarnCarrierNumber),
                },
            });

            // Correction horizontal left
            var MinKLALTValue = ValueRanges.Table_Ycli_Kla_MinValue;
            // The left and right horizontal corrections have separate ranges. They bind
            // nullability to CanBeNull, while the later columns use CanBeNullInSinglePatternItem.
            var MaxKLALTValue = ValueRanges.Table_Ycli_Kla_MaxValue;
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionValueHorizontalLeft)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionValueHorizontalLeft),
                MinValue = MinKLALTValue,
                MaxValue = MaxKLALTValue,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNull)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KLAHeaderSubtables",
                    TranslationToolTipKey = "KLATooltipSubtables",
                },
            });

            // Correction horizontal right
            var MinKLBTValue = ValueRanges.Table_Ycli_Klb_MinValue;
            // The right horizontal correction uses its own Klb range, with the same one-decimal
            // format and 0.1 step as the left one.
            var MaxKLBTValue = ValueRanges.Table_Ycli_Klb_MaxValue;
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionValueHorizontalRight)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionValueHorizontalRight),
                MinValue = MinKLBTValue,
                MaxValue = MaxKLBTValue,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNull)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "KLBHeaderSubtables",
                    TranslationToolTipKey = "KLBTooltipSubtables",
                },
            });

            // Correction value vertical
            var minVerticalValueYCLI = ValueRanges.Table_Ycli_CorrectionVertical_MinValue;
            // The plain, laying-start and laying-end vertical columns below share this one min/max
            // pair.
            var maxVerticalValueYCLI = ValueRanges.Table_Ycli_CorrectionVertical_MaxValue;
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionValueVertical)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionValueVertical),
                MinValue = minVerticalValueYCLI,
                MaxValue = maxVerticalValueYCLI,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    // defined new keys for this column, because YCLI parameter is defined in table
                    TranslationKey = "YCLI_Column_CorrectionValueVertical",
                    TranslationToolTipKey = "YCLI_Column_CorrectionValueVertical_ToolTip",
                },
            });
            // Laying-start vertical correction: same range, step and nullability rule as the plain
            // vertical column, but it binds its own property.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionValueVerticalLayingStart)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionValueVerticalLayingStart),
                MinValue = minVerticalValueYCLI,
                MaxValue = maxVerticalValueYCLI,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    // defined new keys for this column, because YCLI parameter is defined in table
                    TranslationKey = "YCLI_Column_CorrectionValueVerticalLayingStart",
                    TranslationToolTipKey = "YCLI_Column_CorrectionValueVerticalLayingStart_ToolTip",
                },
            });
            // Laying-end vertical correction: set up like the laying-start column above, bound to
            // the end value.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionValueVerticalLayingEnd)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionValueVerticalLayingEnd),
                MinValue = minVerticalValueYCLI,
                MaxValue = maxVerticalValueYCLI,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    // defined new keys for this column, because YCLI parameter is defined in table
                    TranslationKey = "YCLI_Column_CorrectionValueVerticalLayingEnd",
                    TranslationToolTipKey = "YCLI_Column_CorrectionValueVerticalLayingEnd_ToolTip",
                },
            });

            // Correction swing
            var MinSSCValue = ValueRanges.Table_Ycli_CorrectionSwing_MinValue;
            // The plain, laying-start and laying-end swing columns below share this one min/max
            // pair.
            var MaxSSCValue = ValueRanges.Table_Ycli_CorrectionSwing_MaxValue;
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionSwing)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionSwing),
                MinValue = MinSSCValue,
                MaxValue = MaxSSCValue,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "YCLI_Column_CorrectionSwing",
                    TranslationToolTipKey = "YCLI_Column_CorrectionSwing_ToolTip",
                },
            });
            // Laying-start swing correction: same range and one-decimal step as CorrectionSwing.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionSwingLayingStart)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionSwingLayingStart),
                MinValue = MinSSCValue,
                MaxValue = MaxSSCValue,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "YCLI_Column_CorrectionSwingLayingStart",
                    TranslationToolTipKey = "YCLI_Column_CorrectionSwingLayingStart_ToolTip",
                },
            });
            // Laying-end swing correction: set up like the laying-start column above, bound to the
            // end value.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.CorrectionSwingLayingEnd)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.CorrectionSwingLayingEnd),
                MinValue = MinSSCValue,
                MaxValue = MaxSSCValue,
                DecimalPlaces = 1,
                StepSize = 0.1,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = correctionValueFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "YCLI_Column_CorrectionSwingLayingEnd",
                    TranslationToolTipKey = "YCLI_Column_CorrectionSwingLayingEnd_ToolTip",
                },
            });

            // Autarcic speed
            var minCarriageSpeed = ValueRanges.Table_Ycli_CarriageSpeedAutarkic_MinValue;
            // Speed is the only column with two decimals and a 0.05 step. It uses speedFormat, so
            // negative values show only as "-".
            var maxCarriageSpeed = ValueRanges.Table_Ycli_CarriageSpeedAutarkic_MaxValue;
            // This column is added last, and UpdateColumnVisibility looks it up by its identifier.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(YcliDetailColumns.AutarcicSpeed)
            {
                Binding = Property.NameOf<double?>(() => dummyItem!.ItemViewModel!.AutarcicSpeed),
                MinValue = minCarriageSpeed,
                MaxValue = maxCarriageSpeed,
                DecimalPlaces = 2,
                StepSize = 0.05,
                CanBeNullBinding = new Binding(Property.NameOf<bool>(() => dummyItem!.CanBeNullInSinglePatternItem)),
                StringFormat = speedFormat,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                },
                ColumnProperties =
                {
                    TranslationKey = "TableYCLI_Column_CarriageSpeedAutarkic",
                    TranslationToolTipKey = "TableYCLI_Column_CarriageSpeedAutarkic_ToolTip",
                },
            });
        }

        /// <summary>
        /// Handles the DataSourceChanged event of the YarnCarrierValueList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnDataSourceChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are matched by reference between each wrapper's ItemViewModel and the
            // removed node value. Values that have no wrapper are ignored.
            if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems.OfType<ITableItemNodeYcliYarnCarrierValueViewModel>())
                {
                    var removeItem = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel == oldItem);          // find viewmodel for the deleted yarncarrier (in nodetable)
                    if (removeItem != null)
                    {
                        // remove it from the collectionview (will trigger a ui update)
                        this.InternalItems.Remove(removeItem);
                        // Each removed wrapper is cleaned up right after it leaves the list, since
                        // nothing else holds it.
                        removeItem.Cleanup();
                    }
                }
            }

            // Only Add and Remove actions are handled. Other actions, such as Reset, leave
            // InternalItems unchanged.
            if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems.OfType<ITableItemNodeYcliYarnCarrierValueViewModel>())
                {
                    var itemToAdd = new YcliDetailViewWrapperViewModel(this, newItem);
                    // Adding to InternalItems goes through the UI thread because the collection
                    // view and the bound grid observe it.
                    ThreadingHelper.SyncToUiThread(() => this.InternalItems.Add(itemToAdd));
                }
            }
        }

        /// <summary>
        /// Collects the carriers used by the orders (by every order, or only by the single
        /// pattern's own order) and creates node values for those not yet listed. The early return
        /// below is reached first.
        /// </summary>
        private void OnGenerateUsedYcCommandExecute()
        {
            var isSinglePatternItem = this.CurrentItemSource!.IsSinglePatternItem;
            if (true /* other version: this.ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.FrontYCOrder && this.ParentViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.BackYCOrder */)
            {
                return;
            }

            // get all YCs that are used
            List<YarnCarrierNames> lstYcUsed = new();
            foreach (var order in this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel!.OrderCollection.OfType<IOrderDataViewModel>())
            {
                // bugfix from ticket 54185 - check if we are in SinglePatternItem => only use order used from single pattern, else from all orders
                if (this.CurrentItemSource.IsSinglePatternItem is false || order == this.CurrentItemSource.CurrentNodeViewModel!.SinglePatternDataViewModel!.OrderDataViewModel)
                {
                    List<ITableItemYcViewModel> lstTableItemYC = new();
                    foreach (var itemTableYCItm in order.TableYcViewModel!.Items.OfType<ITableItemYcViewModel>())
                    {
                        var add = itemTableYCItm.IsUsed;
                        if (add)
                        {
                            var type = itemTableYCItm.YarnCarrierType;
                            add = false /* other version: type is YcType.YcCloseToWaste or YcType.YcWasteReel or YcType.YcWasteDriver */;
                        }

                        if (add)
                        {
                            lstTableItemYC.Add(itemTableYCItm);
                        }
                    }

                    // Distinct removes items that appear more than once, so each one is counted
                    // only once in its track group.
                    lstTableItemYC = lstTableItemYC.Distinct().ToList();

                    // add missing values to lstYCUsed
                    if (lstTableItemYC.Any())
                    {
                        // Items are grouped by track, and track t starts at carrier number (t - 1)
                        // * 4. Three used items on track 2 give numbers 4, 5 and 6.
                        var groupByFeed = lstTableItemYC.GroupBy(itm => itm.Track);
                        foreach (var grp in groupByFeed)
                        {
                            var beginYC = (grp.Key - 1) * 4;
                            var maxYCNumber = grp.Count();
                            for (byte i = 0; i < maxYCNumber; i++)
                            {
                                var finalYC = (byte)(beginYC + i);
                                lstYcUsed.Add((YarnCarrierNames)finalYC);
                            }
                        }
                    }
                }
            }

            // get in SinglePatternItem - SinglePatternItem order - all used yc
            // if we are not in SinglePatternItem, check YC for each order.Yc
            if (lstYcUsed.Any())
            {
                // Duplicates from several orders are merged before any values are created, and all
                // the creations share one transaction.
                lstYcUsed = lstYcUsed.Distinct().ToList();
                using var unitTransaction = new TransactionUnit(TransactionId.TableYcliAddItemsByOrder, true);
                foreach (var newYC in lstYcUsed)
                {
                    var wasteushortCarrierNumber = (byte)newYC;
                    // Node carrier numbers are 1-based, so enum value n matches YarnCarrierNumber
                    // n + 1. A carrier that is already listed is left unchanged.
                    var yarncarriervalue = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel!.YarnCarrierNumber == wasteushortCarrierNumber + 1);
                    if (yarncarriervalue == null)
                    {
                        var nodeToBeDrawn = this.CurrentItemSource!.CurrentNodeViewModel!.NodeItem.CreateValue((byte)(wasteushortCarrierNumber + 1));
                        // As in the add command, only Direct items get null horizontal
                        // corrections, autarkic speed 200 and all other corrections set to 0.
                        if (this.CurrentItemSource.ItemViewModel!.ItemType == TableItemYcliType.Direct)
                        {
                            // special yarn carrier had no correction values by default -> so build them by default
                            nodeToBeDrawn.CorrectionValueHorizontalLeft = null;
                            nodeToBeDrawn.CorrectionValueHorizontalRight = null;
                            nodeToBeDrawn.AutarcicSpeed = 200;
                            nodeToBeDrawn.CorrectionSwing = 0;
                            nodeToBeDrawn.CorrectionSwingLayingStart = 0;
                            nodeToBeDrawn.CorrectionSwingLayingEnd = 0;
                            nodeToBeDrawn.CorrectionValueVertical = 0;
                            nodeToBeDrawn.CorrectionValueVerticalLayingStart = 0;
                            nodeToBeDrawn.CorrectionValueVerticalLayingEnd = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns user edits in the grid's list into node changes. This handler is detached while
        /// UpdateDataSource rebuilds the list.
        /// </summary>
        private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems.OfType<YcliDetailViewWrapperViewModel>())
                        {
                            // A wrapper with no item view model opens the add dialog. Several such
                            // wrappers in one event open it once each.
                            if (newItem.ItemViewModel is null)
                            {
                                // add new item to listview
                                this.OnAddItemCommandExecute();
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Rows removed from the list are removed from the node too. Reset events, such
                    // as Clear, reach neither branch.
                    this.OnRemoveItemCommandExecute(e.OldItems!);
                    break;
            }
        }

        /// <summary>
        /// Removes the given items from the current node.
        /// </summary>
        /// <param name="items">The items to remove.</param>
        private void OnRemoveItemCommandExecute(IList items)
        {
            // All the removals share one transaction, which is disposed when the method returns.
            using var preRemoveTransaction = new TransactionUnit(TransactionId.TableYcliRemoveItems, true);

            // ToList snapshots the rows first, because each RemoveValue can feed back into
            // InternalItems through OnDataSourceChanged.
            foreach (var yarnCarrierValueWrapperViewModel in items.OfType<YcliDetailViewWrapperViewModel>().ToList())
            {
                // Values are removed by carrier number, not by reference, so a row whose number no
                // longer exists in the node has nothing to match.
                this.CurrentItemSource!.CurrentNodeViewModel!.NodeItem.RemoveValue(yarnCarrierValueWrapperViewModel.ItemViewModel!.YarnCarrierNumber);
            }

            // The item is marked as not overwritable even when the list held no wrapper rows and
            // nothing was removed.
            this.CurrentItemSource!.ItemViewModel!.IsOverwritable = false;
        }
    }
}
