/*
 * Serves as the view model for the form-marks table. It wraps each table item in a
 * TableItemFormMarksWrapperViewModel, shows them through a live-sorted, live-filtered
 * ListCollectionView, and defines the grid columns for key, index, global-status flag, colour,
 * anchor, element, X/Y offsets and Z layer. The constructor sets up the knitting-element selector,
 * brings in the existing items and builds the view, the open-element command, the global-status
 * control and then the columns. Alt-drawing spans several members: key handlers show a pen cursor
 * while Alt is held, the Pick handlers mark this table in GlobalStatus.TableDrawingAttributes, and
 * DrawInTable writes the picked element into the selected element cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.FormMarks
{
    /// <summary>
    /// Backs the form-marks table grid. The four type arguments tie it to the form-marks table
    /// reference, its item reference, the item view model and the wrapper that the grid rows bind
    /// to.
    /// </summary>
    [HelpTopic(HelpTopicId.TableFormMarks)]
    public class TableFormMarksControlViewModel :
        TableBaseControlViewModel<ITableRefFormMarks, ITableItemRefFormMarks, ITableItemFormMarksViewModel,
            TableItemFormMarksWrapperViewModel>, ICleanup
    {
        /// <summary>
        /// Selector helper shared by the table. InitKnittingElementHelper configures it once in the
        /// constructor, GetKnittingElementSelector hands it out, and Cleanup releases it.
        /// </summary>
        private readonly KnittingActionSelectorHelper fadeOutKeSelectorHelper;
        /// <summary>
        /// Holds the handlers of SelectedItemChanged. The event's add and remove accessors forward
        /// to it instead of to a delegate field.
        /// </summary>
        private readonly UiWeakEvent selectedItemChangedWeakEvent = new UiWeakEvent();
        /// <summary>
        /// Starts as the arrow cursor and switches to the pen only while an Alt key is held (see
        /// HandlePreviewKeyDown and HandlePreviewKeyUp).
        /// </summary>
        private Cursor drawingCursor = Cursors.Arrow;

        /// <summary>
        /// Either selection argument may be null. OnActivated uses the single pattern first and the
        /// pattern element only when the single pattern is null.
        /// </summary>
        public TableFormMarksControlViewModel(ITableFormMarksViewModel tableBaseViewModel,
            ISinglePatternDataViewModel? selectedSinglePatternDataViewModel,
            IPatternElementLocalViewModel? selectedPatternElementLocalViewModel)
            : base(tableBaseViewModel)
        {
            // Must be created before InitKnittingElementHelper, which sets its entries, folder and
            // allowed element types.
            fadeOutKeSelectorHelper = new KnittingActionSelectorHelper(PatternProjectDataViewModel);

            InitKnittingElementHelper();
            // Presents all current TableBaseViewModel.Items as one Add notification, so they take
            // the same path as later additions. This runs before the ListCollectionView is built
            // over InternalItems.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
            
            SelectedSinglePatternDataViewModel = selectedSinglePatternDataViewModel;
            SelectedPatternElementLocalViewModel = selectedPatternElementLocalViewModel;

            // The view wraps InternalItems, so the grid sees the wrapper objects, not the raw item
            // view models.
            ListCollectionView = new ListCollectionView(InternalItems);
            if (ListCollectionView.CanChangeLiveSorting)
            {
                // With live sorting, a row moves into place as soon as its item's Key changes,
                // without a manual refresh.
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf<Key16>(() => DummyItem.ItemViewModel.Key));
                ListCollectionView.IsLiveSorting = true;
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // With live filtering, rows whose IsVisible turns false drop out of the view at
                // once, and rows whose IsVisible turns true come back.
                ListCollectionView.LiveFilteringProperties.Add(Property.NameOf<bool>(() => DummyItem.IsVisible));
                ListCollectionView.IsLiveFiltering = true;
            }

            // These are the drawing attribute kinds the global-status control may offer for this
            // table. They match the three kinds that DrawInTable reads.
            var drawingAttributeKinds = new List<DrawingAttributeKind>
            {
                DrawingAttributeKind.NeedleActions,
                DrawingAttributeKind.KnittingElement,
                DrawingAttributeKind.PatternElement,
                // DrawingAttributeKind.ShapeSide, (other version)
                // DrawingAttributeKind.OffsetInPatternGridCells (other version)
            };
            // The list is passed as allowedTableEnumKinds. Since it is empty, this table offers no
            // table enum values.
            var availableShapeSides = new List<Enum>
            {
                // other version: ShapeSideAnchor.Left, ShapeSideAnchor.Bottom, ShapeSideAnchor.Right, ShapeSideAnchor.Top (the anchors here are corners)
            };
            // The command acts on the first selected cell. CanExecute enables it only when that
            // cell shows a knitting action, and Execute opens that action's view.
            OpenKnittingElementCommand =
                new ActionRibbonCommand(OnOpenKnittingElementCommandExecute, OnOpenKnittingElementCommandCanExecute)
                {
                    LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen"
                };
            // Passing TableFormMarks as tableSpecificDrawingAttribute links the control to the
            // same tag that the Pick handlers set and that DrawInTable checks.
            GlobalStatusTableControlViewModel = new GlobalStatusTableControlViewModel(
                DependencyInjectionFactory.GetInstance<IGlobalStatus>(),
                allowedDrawingAttributeKinds: drawingAttributeKinds,
                allowedTableEnumKinds: availableShapeSides,
                patternProjectDataViewModel: PatternProjectDataViewModel,
                tableSpecificDrawingAttribute: IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks);

            // Columns are created last, after the helper, view and commands they refer to already
            // exist.
            CreateColumns();
        }

        public ISinglePatternDataViewModel? SelectedSinglePatternDataViewModel { get; }

        public IPatternElementLocalViewModel? SelectedPatternElementLocalViewModel { get; }

        /// <summary>
        /// Passes through the pattern project's stitch-length table, so bindings can reach it from
        /// this view model.
        /// </summary>
        public ITableStitchLengthViewModel TableStitchLengthViewModel =>
            PatternProjectDataViewModel.TableStitchLengthViewModel;

        public GlobalStatusTableControlViewModel GlobalStatusTableControlViewModel { get; set; }

        public ActionRibbonCommand OpenKnittingElementCommand { get; }

        /// <summary>
        /// Raised through selectedItemChangedWeakEvent. Each event argument carries the wrapper of
        /// the affected row.
        /// </summary>
        public event EventHandler<EventArgs<TableItemFormMarksWrapperViewModel>> SelectedItemChanged
        {
            add => selectedItemChangedWeakEvent.Add(value);
            remove => selectedItemChangedWeakEvent.Remove(value);
        }

        public Cursor DrawingCursor
        {
            get => drawingCursor;
            set
            {
                // Raises the property-changed notification only on a real change, so repeated Alt
                // key repeats do not flood the binding.
                if (DrawingCursor != value)
                {
                    drawingCursor = value;
                    OnAutoPropertyChanged(nameof(DrawingCursor));
                }
            }
        }

        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Clears earlier SelectedKnittingElementChanged handlers before returning the shared
        /// helper. Only handlers the new caller attaches afterwards stay subscribed, and handlers
        /// from a previous use do not fire again.
        /// </summary>
        internal KnittingActionSelectorHelper GetKnittingElementSelector()
        {
            fadeOutKeSelectorHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return fadeOutKeSelectorHelper;
        }

        /// <summary>
        /// Sets the transaction manager's active data contract to the design state of the single
        /// pattern, or else to the state data of the pattern element. When both are null, the
        /// active contract is left as it was.
        /// </summary>
        public override void OnActivated()
        {
            base.OnActivated();
            var singlePatternTransactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            if (SelectedSinglePatternDataViewModel != null)
            {
                singlePatternTransactionManager.ActiveDataContract = SelectedSinglePatternDataViewModel.DesignState;
            }
            else if (SelectedPatternElementLocalViewModel != null)
            {
                singlePatternTransactionManager.ActiveDataContract =
                    SelectedPatternElementLocalViewModel.StateData;
            }
        }

        /// <summary>
        /// Allows removal only when every selected wrapper can be removed by the table and is not
        /// in use. Entries that are not wrappers are skipped by OfType, and an empty selection
        /// makes All return true.
        /// </summary>
        protected override bool OnRemoveItemCommandCanExecute(IList items)
        {
            return items.OfType<TableItemFormMarksWrapperViewModel>().All(itm =>
                TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) && !itm.ItemViewModel.IsUsed);
        }

        /// <summary>
        /// Links each new wrapper to this control, so the wrapper can reach the table's shared
        /// state.
        /// </summary>
        protected override void SetParentToItem(TableItemFormMarksWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// The table view model both creates and adds the item, so the new row reaches the grid
        /// through the collection-changed path, not by being added to InternalItems here.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = TableBaseViewModel.CreateItem();
            TableBaseViewModel.AddItem(newItem);
        }

        /// <summary>
        /// Alt arrives as SystemKey in WPF, so it is tested there, not in Key. The base handler
        /// still runs after the event is marked handled.
        /// </summary>
        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                DrawingCursor = Cursors.Pen;
                e.Handled = true;
            }

            base.HandlePreviewKeyDown(e);
        }

        /// <summary>
        /// Resets to the arrow when the released key is an Alt key, or when neither Alt is still
        /// down. For example, if left Alt is released while right Alt stays held, that first test
        /// still resets the cursor.
        /// </summary>
        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            var isLeftAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
            var isRightAltDown = Keyboard.IsKeyDown(Key.RightAlt);
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || (!isLeftAltDown && !isRightAltDown))
            {
                DrawingCursor = Cursors.Arrow;
                e.Handled = true;
            }

            base.HandlePreviewKeyUp(e);
        }

        /// <summary>
        /// Writes the picked drawing attribute into every selected element cell. It does nothing
        /// while a context menu opens with a selection change, when no Alt key is down, or when
        /// another table owns the table-specific attribute. The value None still lets it through.
        /// </summary>
        internal void DrawInTable()
        {
            if (CurrentDataGrid != null && CurrentDataGrid.IsOpeningContextMenuAndSelectionChanged)
                return;
            if (!Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt))
                return;
            if (GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute !=
                IDrawingAttribute.TableSpecificDrawingAttribute.None &&
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute !=
                IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks)
                return;

            // The kinds are checked as an else-if chain, so a knitting element wins over a pattern
            // element, which wins over needle actions. If a kind is present but of the wrong type,
            // nothing is painted and the method returns.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement,
                    out var knittingElementObject))
            {
                if (knittingElementObject is IDrawingAttribute.IDrawingAttributeKnittingElement
                    daKnittingElement)
                {
                    foreach (var cellInfo in SelectedDataGridCells)
                    {
                        // Only cells in the element column, whose wrapper is
                        // ShapeLineKnittingElementColumnPropertyWrapper, receive the value. Other
                        // selected columns are left unchanged.
                        if (cellInfo.Column.GetColumnPropertyWrapper() is
                            ShapeLineKnittingElementColumnPropertyWrapper)
                        {
                            if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            {
                                // A module whose key is not empty is stored by its key. A module
                                // whose key equals Key16.Empty is stored by its Id.
                                if (daKnittingElement.ModuleRegionHost.Module.Key.Key !=
                                    Key16.Empty.Key)
                                {
                                    var unionKeKeyOrId = new UnionKeKeyOrId(daKnittingElement
                                        .ModuleRegionHost.Module.Key);
                                    item.ItemViewModel.KnittingElement = unionKeKeyOrId;
                                }
                                else
                                {
                                    var unionKeKeyOrId = new UnionKeKeyOrId(daKnittingElement
                                        .ModuleRegionHost.Module.Id);
                                    item.ItemViewModel.KnittingElement = unionKeKeyOrId;
                                }
                            }
                        }
                    }
                }

                return;
            }
            else if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement,
                         out var patternElementObject))
            {
                if (patternElementObject is IDrawingAttribute.IDrawingAttributePatternElement
                    daPatternElement)
                {
                    foreach (var cellInfo in SelectedDataGridCells)
                    {
                        if (cellInfo.Column.GetColumnPropertyWrapper() is
                            ShapeLineKnittingElementColumnPropertyWrapper)
                        {
                            if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            {
                                // A pattern element is always stored by the key of its active data
                                // and goes into PatternElement, not KnittingElement.
                                var unionKeyOrId =
                                    new UnionKeyOrId(daPatternElement.ActivePatternElementData.Key);
                                item.ItemViewModel.PatternElement = unionKeyOrId;
                            }
                        }
                    }
                }

                return;
            }
            else if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions,
                         out var knittingActionObject))
            {
                if (knittingActionObject is IDrawingAttribute.IDrawingAttributeNeedleActions
                    daNeedleActions)
                {
                    foreach (var cellInfo in SelectedDataGridCells)
                    {
                        if (cellInfo.Column.GetColumnPropertyWrapper() is
                            ShapeLineKnittingElementColumnPropertyWrapper)
                        {
                            if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            {
                                // Looks for a repository needle-action entry whose front and rear
                                // actions both equal the picked pair. When no entry matches, the
                                // cell keeps its old element.
                                var knittingAction = PatternProjectDataViewModel.RepositoryCollectionViewModel
                                    .Elements
                                    .FirstOrDefault(x => x is INeedleActionRepositoryViewModel y &&
                                                         y.FrontNeedleAction ==
                                                         daNeedleActions.NeedleActionFront &&
                                                         y.RearNeedleAction ==
                                                         daNeedleActions.NeedleActionRear);
                                if (knittingAction != null)
                                {
                                    item.ItemViewModel.KnittingElement = knittingAction.KeyOrId;
                                }
                            }
                        }
                    }
                }
            }

            // Shape side and offsets are checked on their own, not as else-branches. One Alt-click
            // can therefore paint an anchor and an offset into different selected columns
            // together.
            // other version: no ShapeSide drawing attribute here, so no picked anchor
            // if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeSide,
                    // out var shapeSideAnchorObject))
            // {
                // if (shapeSideAnchorObject is ShapeSideAnchor shapeSideAnchor)
                // {
                    // foreach (var cellInfo in SelectedDataGridCells)
                    // {
                        // var wrapper = cellInfo.Column.GetColumnPropertyWrapper();

                        // // The column identification is cast to this table's own column enum. The
                        // // anchor cell is found by its identification, not by its wrapper type.
                        // if ((FormBorderColorColumns)wrapper.ColumnIdentification ==
                            // FormBorderColorColumns.Anchor)
                        // {
                            // if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            // {
                                // item.ItemViewModel.Anchor = shapeSideAnchor;
                            // }
                        // }
                    // }
                // }
            // }

            // Offsets and the Z layer share one drawing attribute kind. The boxed type tells them
            // apart: short comes from PickOffsetX/PickOffsetY, ushort from PickZIndex. A picked
            // offset is never painted into the Z column, and the reverse holds too.
            // other version: no OffsetInPatternGridCells drawing attribute here, so no picked offset or Z index
            // if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.OffsetInPatternGridCells, out var offsetObject))
            // {
                // if (offsetObject is short offset)
                // {
                    // foreach (var cellInfo in SelectedDataGridCells)
                    // {
                        // var wrapper = cellInfo.Column.GetColumnPropertyWrapper();
                        // // One picked short goes into whichever offset column is selected. A value
                        // // picked from X can be painted into Y.
                        // if (wrapper.ColumnIdentification is FormBorderColorColumns.OffsetX)
                        // {
                            // if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            // {
                                // item.ItemViewModel.OffsetX = offset;
                            // }
                        // }
                        // else if (wrapper.ColumnIdentification is FormBorderColorColumns.OffsetY)
                        // {
                            // if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            // {
                                // item.ItemViewModel.OffsetY = offset;
                            // }
                        // }
                    // }
                // }

                // if (offsetObject is ushort layerOffset)
                // {
                    // foreach (var cellInfo in SelectedDataGridCells)
                    // {
                        // var wrapper = cellInfo.Column.GetColumnPropertyWrapper();
                        // if (wrapper.ColumnIdentification is FormBorderColorColumns.ZIndex)
                        // {
                            // if (cellInfo.Item is TableItemFormMarksWrapperViewModel item)
                            // {
                                // item.ItemViewModel.ZIndex = layerOffset;
                            // }
                        // }
                    // }
                // }
            // }
        }


        /// <summary>
        /// Each wrapper is identified by a FormBorderColorColumns value, not by its position. The
        /// add order (Key, Index, IsInGlobalStatus, Color, Anchor, FillingElement, OffsetX,
        /// OffsetY, ZIndex) does not follow the enum numbers.
        /// </summary>
        internal sealed override void CreateColumns()
        {
            // The key column is read-only. It is shown only when IsKeyColumnShown is set, and it
            // cannot be toggled from the header menu.
            ColumnsSource.Add(new TextColumnPropertyWrapper(FormBorderColorColumns.Key)
            {
                Binding = Property.NameOf<Key16>(() => DummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false,

                },
                ColumnProperties =
                {
                    IsVisible = IsKeyColumnShown,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false
                }
            });

            // The index is not editable here. OnItemsRemoved keeps it running from 1.
            ColumnsSource.Add(new TextColumnPropertyWrapper(FormBorderColorColumns.Index)
            {
                Binding = Property.NameOf<int>(() => DummyItem.ItemViewModel.Index),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    TranslationKey = "Table_SortIndex_Column",
                    IsAvailableInHeaderContextMenu = false,
                },
            });

            // The checkbox is hidden and disabled for rows whose IsVisible is false. If the
            // binding cannot be resolved, the fallback value false keeps it disabled.
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(FormBorderColorColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf<bool>(() => DummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf<bool>(() => DummyItem.IsVisible),
                    IsEnabledBindingPathFallBackValue = false,
                    IsVisibleBindingPath = Property.NameOf<bool>(() => DummyItem.IsVisible)
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables"
                }
            });
                // The button has no value binding or command parameter. Clicking it runs the row's
                // ChangeColorCommand through the colour-picker template.
                ColumnsSource.Add(new ButtonColumnPropertyWrapper(
                    FormBorderColorColumns.Color)
                {
                    Binding = string.Empty,
                    CommandParameterPath = string.Empty,
                    CommandPath = Property.NameOf<ActionCommand<IChangeableColor?>?>
                        (() => DummyItem.ChangeColorCommand),
                    ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerParameterDataTemplate,
                    CanBeNull = false,
                    ColumnProperties =
                    {
                        TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_Color",
                    }
                });

            // The variable is only needed so the lambda below can name the Value property with its
            // type, for SelectedValuePath.
            IShapeMarkAlignmentItemViewModel? dummyItem2 = null;
            // The list of choices comes from each row's ShapeSideAnchorItems. The selected entry's
            // Value is written to the item's Anchor.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(FormBorderColorColumns.Anchor)
            {
                Binding = Property.NameOf<ShapeSideAnchor>(() => DummyItem.ItemViewModel.Anchor),
                ItemsSourceBindingPath = Property.NameOf<IEnumerable<IShapeMarkAlignmentItemViewModel>>(() => DummyItem.ItemViewModel.ShapeSideAnchorItems),
                SelectedValuePath = Property.NameOf<ShapeSideAnchor>(() => dummyItem2!.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeSideAnchorTemplateSelector,
                CanBeNull = false,
                CellProperties =
                {
                    HandlePickAction = PickShapeSide
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormMarks_Column_Anchor",
                    TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_Anchor",
                    ShowPencilIcon = true
                }
            });
            
            // KE selector from here
            ColumnsSource.Add(new ShapeLineKnittingElementColumnPropertyWrapper(
                FormBorderColorColumns.FillingElement)
            {
                Binding = Property.NameOf<IKnittingActionIdentifierViewModel>(() => DummyItem.ItemViewModel
                    .KnittingElementKnittingActionIdentifierViewModel),
                PopupContentBindingPath = Property.NameOf<KnittingActionSelectorHelper>(() => DummyItem.FillingKeSelectorHelper),
                DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf<bool>(() => DummyItem.IsKnittingElementSelectorOpen),
                CanBeNull = false,
                IsCloseButtonVisible = false,
                CellProperties =
                {
                    HandlePickAction = PickKnittingElement,
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormMarks_Column_Element",
                    TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_Element",
                    CopyPasteBindingPath = Property.NameOf<(UnionKeKeyOrId KnittingElement, UnionKeyOrId PatternElement)>(() =>
                        DummyItem.ItemViewModel.ContentTupleForCopyPaste),
                    ShowPencilIcon = true
                }
            });
            
            // offset x
            ColumnsSource.Add(new NumberColumnPropertyWrapper(FormBorderColorColumns.OffsetX)
            {
                Binding =  Property.NameOf<short>(() => DummyItem.ItemViewModel.OffsetX),
                MaxValue = 999,
                MinValue= -999,
                DecimalPlaces = 0,
                StepSize = 1,
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    HandlePickAction = PickOffsetX
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormMarks_Column_OffsetX",
                    TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_OffsetX",
                    ShowPencilIcon = true
                }
            });
            
            // offset y
            ColumnsSource.Add(new NumberColumnPropertyWrapper(FormBorderColorColumns.OffsetY)
            {
                Binding = Property.NameOf<short>(() => DummyItem.ItemViewModel.OffsetY),
                MaxValue = 999,
                MinValue= -999,
                DecimalPlaces = 0,
                StepSize = 1,
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    HandlePickAction = PickOffsetY
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormMarks_Column_OffsetY",
                    TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_OffsetY",
                    ShowPencilIcon = true
                }
            });
            
            // z layer
            ColumnsSource.Add(new NumberColumnPropertyWrapper(FormBorderColorColumns.ZIndex)
            {
                Binding = Property.NameOf<ushort>(() => DummyItem.ItemViewModel.ZIndex),
                MaxValue = 99999,
                MinValue= 0,
                DecimalPlaces = 0,
                StepSize = 1,
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    HandlePickAction = PickZIndex
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormMarks_Column_ZLayer",
                    TranslationToolTipKey = "Tables_FormMarks_Column_Tooltip_ZLayer",
                    ShowPencilIcon = true
                }
            });
        }

        /// <summary>
        /// Copies the seven content fields from a clipboard item. Key and Index are not copied, so
        /// a pasted row keeps its own identity and position.
        /// </summary>
        protected override void CopyDataItemToItem(ITableItemRefFormMarks clipboardItem,
            TableItemFormMarksWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.KnittingElement = clipboardItem.KnittingElement;
            wrapperItem.ItemViewModel.PatternElement = clipboardItem.PatternElement;
            wrapperItem.ItemViewModel.Anchor = clipboardItem.Anchor;
            wrapperItem.ItemViewModel.OffsetX = clipboardItem.OffsetX;
            wrapperItem.ItemViewModel.OffsetY = clipboardItem.OffsetY;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
            wrapperItem.ItemViewModel.ZIndex = clipboardItem.ZIndex;
        }

        protected override string GetCopyPasteFormat() => "Table_FormMarks";

        /// <summary>
        /// Returns a snapshot copy, so sorting code gets a list separate from InternalItems.
        /// </summary>
        protected override IList<TableItemFormMarksWrapperViewModel> GetItemsForSorting() =>
            InternalItems.ToList();

        protected override TableItemFormMarksWrapperViewModel OnItemAdded(
            ITableItemFormMarksViewModel newItem)
        {
            return new TableItemFormMarksWrapperViewModel(this, newItem);
        }

        /// <summary>
        /// After the base removes the rows, the remaining ones are renumbered from 1 in view-model
        /// order. For example, removing the second of four rows leaves indexes 1, 2, 3.
        /// </summary>
        internal override void OnItemsRemoved(List<ITableItemFormMarksViewModel> itemsToRemove)
        {
            base.OnItemsRemoved(itemsToRemove);

            var index = 1;
            foreach (var itemWrapper in InternalItems)
            {
                itemWrapper.ItemViewModel.Index = index;
                index++;
            }
        }
        
        /// <summary>
        /// Releases the helper and the global-status control before the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            fadeOutKeSelectorHelper.Cleanup();
            GlobalStatusTableControlViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Clears all three element kinds before picking. DrawInTable reads them in an else-if
        /// chain, so a leftover KnittingElement would otherwise hide a newly picked pattern element
        /// or needle action.
        /// </summary>
        private void PickKnittingElement(PickUpType pickUpType, object? obj)
        {
            if (obj is TableItemFormMarksWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.PatternElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks;
                // The helper stores the row's knitting action in the global status, in the form
                // the next DrawInTable reads.
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.KnittingElementKnittingActionIdentifierViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
            }
        }

        /// <summary>
        /// Marks this table as the owner of the table-specific drawing attribute, which
        /// DrawInTable's guard checks.
        /// </summary>
        private void PickShapeSide(PickUpType pickUpType, object? obj)
        {
            if (obj is TableItemFormMarksWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks;
                // other version: no ShapeSide drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.ShapeSide,
                    // wrapper.ItemViewModel.Anchor);
            }
        }

        /// <summary>
        /// Like PickShapeSide, this only sets the table-specific attribute to TableFormMarks.
        /// </summary>
        private void PickZIndex(PickUpType pickUpType, object? obj)
        {
            if (obj is TableItemFormMarksWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks;
                // Stored as ushort, which DrawInTable uses to route the value to the Z layer
                // column only.
                // other version: no OffsetInPatternGridCells drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.OffsetInPatternGridCells,
                    // wrapper.ItemViewModel.ZIndex);
            }
        }

        /// <summary>
        /// Like PickShapeSide, this only sets the table-specific attribute to TableFormMarks.
        /// </summary>
        private void PickOffsetY(PickUpType pickUpType, object? obj)
        {
            if (obj is TableItemFormMarksWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks;
                // Stored as short, which DrawInTable routes to either offset column.
                // other version: no OffsetInPatternGridCells drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.OffsetInPatternGridCells,
                    // wrapper.ItemViewModel.OffsetY);
            }
        }

        /// <summary>
        /// Like PickShapeSide, this only sets the table-specific attribute to TableFormMarks.
        /// </summary>
        private void PickOffsetX(PickUpType pickUpType, object? obj)
        {
            if (obj is TableItemFormMarksWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableFormMarks;
                // other version: no OffsetInPatternGridCells drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.OffsetInPatternGridCells,
                    // wrapper.ItemViewModel.OffsetX);
            }
        }

        /// <summary>
        /// Uses only the first selected cell. Its generated content must be a ContentControl
        /// holding an IKnittingActionIdentifierViewModel; otherwise the method returns without
        /// opening anything.
        /// </summary>
        private void OnOpenKnittingElementCommandExecute()
        {
            if (!SelectedDataGridCells.Any()) return;
            var selectedDataGridCell = SelectedDataGridCells.FirstOrDefault();

            if (selectedDataGridCell.Column.GetCellContent(selectedDataGridCell.Item) is not ContentControl
                contentControl) return;
            if (contentControl.Content is not IKnittingActionIdentifierViewModel knittingActionIdentifierViewModel)
                return;

            DependencyInjectionFactory.GetInstance<IApplicationService>().KnittingElementService
                .OpenViewForKnittingAction(PatternProjectDataViewModel.PatternProjectData,
                    knittingActionIdentifierViewModel);
        }

        /// <summary>
        /// With no selection, FirstOrDefault yields a default cell whose Item is null, so the
        /// method returns false. It returns true only when the cell shows an identifier with a
        /// non-null knitting action.
        /// </summary>
        private bool OnOpenKnittingElementCommandCanExecute(object? obj)
        {
            var selectedDataGridCell = SelectedDataGridCells.FirstOrDefault();
            if (selectedDataGridCell.Item != null)
            {
                var knittingElementContorl = selectedDataGridCell.Column.GetCellContent(selectedDataGridCell.Item);
                if (knittingElementContorl != null)
                {
                    if (knittingElementContorl is not ContentControl contentControl) return false;

                    if (contentControl.Content is IKnittingActionIdentifierViewModel knittingActionIdentifierViewModel)
                    {
                        if (knittingActionIdentifierViewModel.KnittingActionViewModel != null &&
                            true /* other version: knittingActionIdentifierViewModel.KnittingActionViewModel.KnittingActionKind !=
                            KnittingActionKind.EmptyEntry (no empty entry kind here) */)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns on the change-directory, empty, default and pattern-element entries of the shared
        /// selector. It also sets the folder it browses and its allowed element types.
        /// </summary>
        private void InitKnittingElementHelper()
        {
            fadeOutKeSelectorHelper.ShowChangeDirectoryEntry = true;
            fadeOutKeSelectorHelper.ShowEmptyEntry = true;
            fadeOutKeSelectorHelper.ShowDefaultEntry = true;
            fadeOutKeSelectorHelper.ShowPatternElements = true;
            fadeOutKeSelectorHelper.FolderId = false /* other version: PatternProjectDataViewModel.ProjectKind ==
                                               PatternProjectKind.FreeKnit (no such project kind here) */
                ? ConstantId.ShapeMarkKwFolderId
                : ConstantId.ShapeMarkFolderId;
            fadeOutKeSelectorHelper.AllowedKnittingElementTypes =
                new List<ModuleTypes> { /* other version: ModuleTypes.Overlay, ModuleTypes.Regionized (no such module types here) */ };
        }

        /// <summary>
        /// Identifies each grid column for its wrapper. DrawInTable picks element cells by wrapper
        /// type, not by these values.
        /// </summary>
        private enum FormBorderColorColumns
        {
            Key = 0,
            Index = 1,
            IsInGlobalStatus = 2,
            Color = 3,
            OffsetX = 4,
            OffsetY = 5,
            ZIndex = 6,
            FillingElement = 7,
            Anchor = 8,
        }
    }
}
