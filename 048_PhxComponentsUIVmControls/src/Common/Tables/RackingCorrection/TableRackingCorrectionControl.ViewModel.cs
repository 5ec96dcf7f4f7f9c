/*
 * Drives the editable data grid for the racking correction table. It wraps the table view model's
 * items in wrapper rows and shows them through a ListCollectionView, which gets a custom sort,
 * live sorting and filtering, and a predicate that changes with the active table filter. It builds
 * a fixed set of column definitions and decides which are visible from three inputs: the active
 * filter, whether the user template editor is open, and the needle bed layout read from the
 * machine view model. The constructor order matters: the view comes first, then rows for existing
 * items, then columns, then visibility, then the machine subscription, and IsItemsInitialized is
 * set last. Copy and paste move every field value between clipboard references and the row's view
 * models, either for a whole main item or for a single-pattern node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table.TableWrapper;
using Phx.Components.ViewModelFactory.Base.Table.TableWrapper.Kind;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;

namespace Phx.Components.UI.VmControls.Common.Tables.RackingCorrection
{
    /// <summary>
    /// The six generic arguments give the base class the table reference, item reference, item view
    /// model, node reference, node view model and wrapper row types. The grid rows in InternalItems
    /// and ListCollectionView are TableItemRackingCorrectionsWrapperViewModel instances, one per
    /// main item or per single-pattern node.
    /// </summary>
    [HelpTopic(HelpTopicId.TableRackingCorrection)]
    public class TableRackingCorrectionControlViewModel : TableBaseControlViewModel<ITableRefRackingCorrection, ITableItemRefRackingCorrection, ITableItemRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection, ITableItemNodeRackingCorrectionViewModel, TableItemRackingCorrectionsWrapperViewModel>
    {
        /// <summary>
        /// The body runs after the base constructor, so ListCollectionView is still null until the
        /// first statement assigns it. Column creation must come before UpdateColumnVisibility,
        /// which does nothing while ColumnsSource is empty. Rows must be loaded before visibility
        /// is computed, because the pattern columns depend on whether any single-pattern row
        /// exists.
        /// </summary>
        public TableRackingCorrectionControlViewModel(ITableRackingCorrectionViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            // The view starts with BaseUsedItemFilter, the same predicate UpdateFilter installs
            // for TableFilter.Full. CustomSort is the comparer, so the grid's order comes from it
            // and not from the order of InternalItems.
            ListCollectionView = new ListCollectionView(InternalItems) { Filter = BaseUsedItemFilter, CustomSort = CustomSort };

            // With live sorting on, a row moves as soon as one of the listed properties changes on
            // it, with no call to Refresh. A sort key that is missing from this list only takes
            // effect at the next Refresh.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                // The property names come from lambda expressions over DummyItem, so these strings
                // follow any rename of the properties. They cover the item's own sort index and
                // the node's order and group sort indices.
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                ListCollectionView.IsLiveSorting = true;
            }

            // The base helper registers the properties its filters read. A row then appears or
            // disappears as soon as a watched flag changes, without re-filtering the whole view.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                AddTestFilterLiveFilterProperties(ListCollectionView);
                ListCollectionView.IsLiveFiltering = true;
            }


            // The validator comes from the table view model and must be set before CreateColumns.
            // The VCI index column reaches it from each row through
            // ParentViewModel.IndexDirectValidation.
            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;
            // Every current item of TableBaseViewModel is passed as one Add notification. The same
            // handler that reacts to later additions therefore builds the rows for items that
            // already exist when the control is created.
            OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));

            // Columns are added once here. UpdateColumnVisibility then looks them up by
            // identifier, so it has to run after this call.
            CreateColumns();
            UpdateColumnVisibility();

            // Only pattern projects subscribe to machine changes. In other project kinds
            // MachineNeedleBedType keeps whatever value it already has, normally the enum's
            // default, and the switch in UpdateColumnVisibility uses that value.
            if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern
                || false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.CopySession */)
            {
                // When the machine is exchanged, the needle bed type is worked out again and the
                // column visibility is recalculated.
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineViewModelChanged;
                // A direct call with null event args applies the current machine's layout straight
                // away. The handler does not read either argument.
                OnMachineViewModelChanged(this, null);
            }

            // Set last, after rows, columns and machine-dependent visibility are all in place.
            IsItemsInitialized = true;
        }


        /// <summary>
        /// Shared validator that the VCI index cells bind to through each row's parent. It is
        /// assigned once in the constructor and cannot be replaced.
        /// </summary>
        public Validator IndexDirectValidation { get;}
        /// <summary>
        /// The view that the grid binds to. UpdateFilter replaces its Filter, and
        /// UpdateCustomSortComparer reinstalls its comparer.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Set by OnMachineViewModelChanged. Setting it does not update the columns by itself; the
        /// handler calls UpdateColumnVisibility straight after it assigns a new value.
        /// </summary>
        public MachineNeedleBedType MachineNeedleBedType { get; set; }

        /// <summary>
        /// When the requested row is hidden by the current filter, the filter is changed first so
        /// the base class can reveal the row. For example, if a firmware row is requested while
        /// Sintral is active, the filter switches to Firmware before the base call.
        /// </summary>
        protected override void RequestBringIntoView(TableItemRackingCorrectionsWrapperViewModel itemToSelect)
        {
            // Contains tests against the filtered view, so true means the row already passes the
            // active predicate and the filter stays as it is.
            if (!ListCollectionView.Contains(itemToSelect))
            {
                switch (ActiveTableFilter)
                {
                    // Sintral and Firmware simply swap. The row is assumed to belong to the other
                    // list.
                    case TableFilter.Sintral:
                        ActiveTableFilter = TableFilter.Firmware;
                        break;
                    case TableFilter.Firmware:
                        ActiveTableFilter = TableFilter.Sintral;
                        break;
                    case TableFilter.Setup:
                        // From Setup, the target list is picked from the row's own IsFirmware
                        // flag, because Setup mixes both kinds.
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Firmware : TableFilter.Sintral;
                        break;
                    // Full and any other value leave the filter unchanged, and the base is called
                    // anyway.
                    default:
                        break;
                }
            }

            // Runs in every case, including when the row is still not in the view after the
            // switch.
            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Columns are appended in display order, and each is tagged with a
        /// RackingCorrectionColumns value. UpdateColumnVisibility fetches most of these tags with
        /// First, which throws if a tag is missing. A tag it looks up must therefore always be
        /// added here and never made conditional, as IsInGlobalStatus is.
        /// </summary>
        internal override sealed void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(RackingCorrectionColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(RackingCorrectionColumns.IsShownSubItems));

            // The global status column exists only outside the user template editor.
            // UpdateColumnVisibility never looks it up, so leaving it out is allowed.
            if (!IsUserTemplateEditor)
            {
                ColumnsSource.Add(CreateColumnIsInGlobalStatus(RackingCorrectionColumns.IsInGlobalStatus));
            }

            ColumnsSource.Add(CreateColumnKey(RackingCorrectionColumns.Key));

            // The VCI index is edited through VciIndexEditable. Emptying the cell is allowed only
            // while the row is not used in a Sintral function. The cell shows only on main rows
            // and is enabled only when the item is used in a Sintral function. Sorting uses the
            // node's VciIndexSortable, not the edited value. The column is also left out of the
            // header context menu.
            ColumnsSource.Add(new TextColumnPropertyWrapper(RackingCorrectionColumns.VciIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.VciIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction)) }
                },
                ColumnProperties =
                {
                    TranslationKey = "VCIIndexHeaderTables",
                    TranslationToolTipKey = "VCIIndexTooltipTables",
                    IsAvailableInHeaderContextMenu = false,
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.VciIndexSortable)
                }
            });

            // The single-pattern and IsFirmware columns added here are looked up again in
            // UpdateColumnVisibility, so their tags must not change.
            ColumnsSource.Add(CreateColumnSinglePattern(RackingCorrectionColumns.SinglePattern));
            ColumnsSource.Add(CreateColumnColorPicker(RackingCorrectionColumns.ColorPicker));
            ColumnsSource.Add(CreateColumnIsFirmware(RackingCorrectionColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // The null local is never dereferenced here. It only serves as the typed target of the
            // lambdas that supply the name Value for each direction column's SelectedValuePath.
            IDirectionTypeItemViewModel dummyItem = null;

            // Direction for the rear needle bed. Each row supplies its own DirectionTypeItems, the
            // chosen entry's Value is written to the node, and null is allowed. Unlike the
            // additional-bed direction columns, it has no fixed width. This column and the three
            // rear needle bed number columns after it are never hidden by UpdateColumnVisibility.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionNeedleBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.DirectionNeedleBedRear),
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
                CanBeNull = true,
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "DirectionVKHeaderTables",
                    TranslationToolTipKey = "DirectionVKTooltipTables",
                }
            });

            // All five correction columns share the correction Min and Max range from ValueRanges.
            // CanBeNull lets the cell be left empty.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionNeedleBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionNeedleBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Correction_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Correction_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VKHeaderTables", TranslationToolTipKey = "VKTooltipTables" }
            });

            // All four speed columns share one speed range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedNeedleBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SpeedNeedleBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Speed_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Speed_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VVHeaderTables", TranslationToolTipKey = "VVTooltipTables" }
            });

            // All five overracking columns share one overracking range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingNeedleBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OverrackingNeedleBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Overracking_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Overracking_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VPlusMinusHeaderTables", TranslationToolTipKey = "VPlusMinusTooltipTables" }
            });

            // The left additional-bed columns, the right ones and the divided speed column form
            // the group that UpdateColumnVisibility shows only for divided additional beds or an
            // unknown layout. The width is fixed at 60.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedLeft)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.DirectionAdditionalBedLeft),
                CanBeNull = true,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "DirectionVZLKHeaderTables",
                    TranslationToolTipKey = "DirectionVZLKTooltipTables",
                    Width = new DataGridLength(60)
                }
            });

            // Left bed correction; it shares the range of every correction column.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedLeft)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionAdditionalBedLeft),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Correction_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Correction_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZLKHeaderTables", TranslationToolTipKey = "VZLKTooltipTables" }
            });

            // Left bed overracking. The left bed has no speed column of its own;
            // SpeedAdditionalBedDivided below serves it.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedLeft)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OverrackingAdditionalBedLeft),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Overracking_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Overracking_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZLPlusMinusHeaderTables", TranslationToolTipKey = "VZLPlusMinusTooltipTables" }
            });

            // Direction for the right additional bed, in the same divided group and with the same
            // fixed width as the left one.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedRight)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.DirectionAdditionalBedRight),
                CanBeNull = true,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "DirectionVZRKHeaderTables",
                    TranslationToolTipKey = "DirectionVZRKTooltipTables",
                    Width = new DataGridLength(60)
                }
            });

            // Right bed correction, with the shared correction range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedRight)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionAdditionalBedRight),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Correction_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Correction_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZRKHeaderTables", TranslationToolTipKey = "VZRKTooltipTables" }
            });

            // Right bed overracking, with the shared overracking range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedRight)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OverrackingAdditionalBedRight),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Overracking_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Overracking_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZRPlusMinusHeaderTables", TranslationToolTipKey = "VZRPlusMinusTooltipTables" }
            });

            // One speed value is shared by the left and right divided beds. It is shown and hidden
            // together with their columns.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedDivided)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SpeedAdditionalBedDivided),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Speed_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Speed_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VVZHeaderTables", TranslationToolTipKey = "VVZTooltipTables" }
            });

            // The front and rear additional-bed columns form the group shown for undivided
            // additional beds or an unknown layout. This direction column keeps the default width.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedFront)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.DirectionAdditionalBedFront),
                CanBeNull = true,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "DirectionVZVKHeaderTables",
                    TranslationToolTipKey = "DirectionVZVKTooltipTables"
                }
            });

            // Front bed correction, with the shared correction range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedFront)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionAdditionalBedFront),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Correction_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Correction_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZVKHeaderTables", TranslationToolTipKey = "VZVKTooltipTables" }
            });

            // Front bed speed, with the shared speed range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedFront)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SpeedAdditionalBedFront),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Speed_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Speed_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VVZVHeaderTables", TranslationToolTipKey = "VVZVTooltipTables" }
            });

            // Front bed overracking, with the shared overracking range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedFront)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OverrackingAdditionalBedFront),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Overracking_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Overracking_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZVPlusMinusHeaderTables", TranslationToolTipKey = "VZVPlusMinusTooltipTables" }
            });

            // Direction for the rear additional bed. It is a different node property from
            // DirectionNeedleBedRear, which belongs to the always-visible rear needle bed group.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RackingCorrectionColumns.DirectionAdditionalBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.DirectionAdditionalBedRear),
                CanBeNull = true,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.DirectionTypeItems),
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeTemplateSelector,
                ColumnProperties =
                {
                    TranslationKey = "DirectionVZRearKHeaderTables",
                    TranslationToolTipKey = "DirectionVZRearKTooltipTables",
                    Width = new DataGridLength(60)
                }
            });

            // Rear additional bed correction, with the shared correction range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.CorrectionAdditionalBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionAdditionalBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Correction_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Correction_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZRearKHeaderTables", TranslationToolTipKey = "VZRearKTooltipTables" }
            });

            // Rear additional bed speed, with the shared speed range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.SpeedAdditionalBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.SpeedAdditionalBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Speed_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Speed_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VVRearVHeaderTables", TranslationToolTipKey = "VVRearVTooltipTables" }
            });

            // Rear additional bed overracking, with the shared overracking range.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(RackingCorrectionColumns.OverrackingAdditionalBedRear)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.OverrackingAdditionalBedRear),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_RackingCorrection_Overracking_MaxValue,
                MinValue = ValueRanges.Table_RackingCorrection_Overracking_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                },

                ColumnProperties = { TranslationKey = "VZRearPlusMinusHeaderTables", TranslationToolTipKey = "VZRearPlusMinusTooltipTables" }
            });

            // The remaining columns come from base helpers. MatchingName and IsFromTemplate are
            // looked up again in UpdateColumnVisibility.
            ColumnsSource.Add(CreateColumnDescription(RackingCorrectionColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(RackingCorrectionColumns.MatchingName));
            ColumnsSource.Add(CreateColumnIsFromTemplate(RackingCorrectionColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(RackingCorrectionColumns.IsFavorite));
            ColumnsSource.Add(CreateColumnIsOverwritable(RackingCorrectionColumns.IsOverwritable));
            ColumnsSource.Add(CreateColumnIsInSetup(RackingCorrectionColumns.IsInSetup));

            // Every column, including those from base helpers, gets PickItem as its pick handler.
            // The loop must therefore stay after the last Add; a column appended later would have
            // no handler.
            foreach (ColumnPropertyWrapper importantColumnProperties in ColumnsSource)
            {
                importantColumnProperties.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Pastes a copied main item into an existing row. It sets the VCI index, the colour, the
        /// twenty node values of the clipboard's MainNode and three flags. It does not touch the
        /// key, IsFirmware, sort indices or the other nodes. Adding a new node field means adding a
        /// line here and one in CopyItemToSinglePatternItem.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefRackingCorrection clipboardItem, TableItemRackingCorrectionsWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.VciIndex = clipboardItem.VciIndex;
            // The colour goes through PhxClone rather than direct assignment, so the pasted row
            // does not hold the clipboard item's colour instance.
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedFront = clipboardItem.MainNode.CorrectionAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedLeft = clipboardItem.MainNode.CorrectionAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedRear = clipboardItem.MainNode.CorrectionAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedRight = clipboardItem.MainNode.CorrectionAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.CorrectionNeedleBedRear = clipboardItem.MainNode.CorrectionNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedFront = clipboardItem.MainNode.DirectionAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedLeft = clipboardItem.MainNode.DirectionAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedRear = clipboardItem.MainNode.DirectionAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedRight = clipboardItem.MainNode.DirectionAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.DirectionNeedleBedRear = clipboardItem.MainNode.DirectionNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedFront = clipboardItem.MainNode.OverrackingAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedLeft = clipboardItem.MainNode.OverrackingAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedRear = clipboardItem.MainNode.OverrackingAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedRight = clipboardItem.MainNode.OverrackingAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.OverrackingNeedleBedRear = clipboardItem.MainNode.OverrackingNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedDivided = clipboardItem.MainNode.SpeedAdditionalBedDivided;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedFront = clipboardItem.MainNode.SpeedAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedRear = clipboardItem.MainNode.SpeedAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.SpeedNeedleBedRear = clipboardItem.MainNode.SpeedNeedleBedRear;
            // Of the item-level flags, only favourite, overwritable and in-setup are carried over.
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Pastes only node values into a single-pattern row. The source node is the clipboard node
        /// whose SinglePatternKey.Key equals singlePatternKey; for example, key 3 selects the node
        /// with Key 3. First throws when the clipboard item has no node for that key. Item-level
        /// fields such as the VCI index and the flags stay unchanged.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefRackingCorrection clipboardItem, TableItemRackingCorrectionsWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var clipboardWrapperItem = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);

            wrapperItem.CurrentNodeViewModel.Description = clipboardWrapperItem.Description;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedFront = clipboardWrapperItem.CorrectionAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedLeft = clipboardWrapperItem.CorrectionAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedRear = clipboardWrapperItem.CorrectionAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.CorrectionAdditionalBedRight = clipboardWrapperItem.CorrectionAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.CorrectionNeedleBedRear = clipboardWrapperItem.CorrectionNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedFront = clipboardWrapperItem.DirectionAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedLeft = clipboardWrapperItem.DirectionAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedRear = clipboardWrapperItem.DirectionAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.DirectionAdditionalBedRight = clipboardWrapperItem.DirectionAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.DirectionNeedleBedRear = clipboardWrapperItem.DirectionNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedFront = clipboardWrapperItem.OverrackingAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedLeft = clipboardWrapperItem.OverrackingAdditionalBedLeft;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedRear = clipboardWrapperItem.OverrackingAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.OverrackingAdditionalBedRight = clipboardWrapperItem.OverrackingAdditionalBedRight;
            wrapperItem.CurrentNodeViewModel.OverrackingNeedleBedRear = clipboardWrapperItem.OverrackingNeedleBedRear;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedDivided = clipboardWrapperItem.SpeedAdditionalBedDivided;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedFront = clipboardWrapperItem.SpeedAdditionalBedFront;
            wrapperItem.CurrentNodeViewModel.SpeedAdditionalBedRear = clipboardWrapperItem.SpeedAdditionalBedRear;
            wrapperItem.CurrentNodeViewModel.SpeedNeedleBedRear = clipboardWrapperItem.SpeedNeedleBedRear;

        }

        /// <summary>
        /// Main rows and single-pattern rows use different format names, so the two clipboard
        /// payloads are kept apart. Any other wrapper type gets null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableRackingCorrectionIndex";
                case WrapperType.SinglePatternItem:
                    return "TableRackingCorrectionIndexRegionNode";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only main rows are returned, split by the firmware flag. Under Firmware these are
        /// firmware items. Under every other filter, including Full and Setup, they are
        /// non-firmware items, so in Full the firmware rows are left out even though they are
        /// visible.
        /// </summary>
        protected override IList<TableItemRackingCorrectionsWrapperViewModel> GetItemsForSorting()
        {
            return ActiveTableFilter == TableFilter.Firmware ? InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList() : InternalItems.Where(itm => itm.IsMainItem && !itm.ItemViewModel.IsFirmware).ToList();
        }

        /// <summary>
        /// The new item is created and marked as a favourite before it is added. The row can only
        /// be selected if its wrapper already exists in InternalItems when AddItem returns. If
        /// AddItem returns null or no wrapper matches, nothing is selected.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = TableBaseViewModel.CreateItem();
            // newItem.ItemType = TableItemRackingCorrectionType.IndividualSintra; (other version)
            newItem.IsFavorite = true;

            var newItemViewModel = TableBaseViewModel.AddItem(newItem);
            if (newItemViewModel != null)
            {
                var newCreatedWrapperItem = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

                if (newCreatedWrapperItem != null)
                {
                    SelectAndScrollToItem(newCreatedWrapperItem);
                }
            }
        }

        /// <summary>
        /// The == test on interface types compares references. The node that is the item's
        /// MainNodeViewModel gets the two-argument main-row wrapper, and any other node gets a row
        /// of its own that carries that node.
        /// </summary>
        protected override TableItemRackingCorrectionsWrapperViewModel OnItemAdded(ITableItemRackingCorrectionViewModel newItem, ITableItemNodeRackingCorrectionViewModel currentNode)
        {
            return newItem.MainNodeViewModel == currentNode ? new TableItemRackingCorrectionsWrapperViewModel(this, newItem) : new TableItemRackingCorrectionsWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// The comparer is reinstalled on the view before the base resets the sort, so the reset
        /// applies to a view that uses CustomSort.
        /// </summary>
        protected override void OnResetSortCommandExecute()
        {
            UpdateCustomSortComparer();

            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemRackingCorrectionsWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Recomputes which columns are shown. It returns at once while no columns exist, which
        /// covers calls made before CreateColumns. Every lookup uses First, so any tag it looks up
        /// must have been added in CreateColumns.
        /// </summary>
        protected sealed override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any())
            {
                // Despite its name, sortColumn holds the IsFirmware column.
                var sortColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.IsFirmware);
                var patternColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.SinglePattern);
                var isShownColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.IsShownSubItems);
                var sortIndexColum = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.SortIndex);
                var isFromTemplate = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.IsFromTemplate);
                // The sort index column is hidden only under the Setup filter.
                sortIndexColum.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Setup;

                // In the template editor the IsFirmware column is hidden, and IsFromTemplate shows
                // only under Firmware. Elsewhere IsFirmware is always shown and IsFromTemplate
                // never is.
                if (IsUserTemplateEditor)
                {
                    sortColumn.ColumnProperties.IsVisible = false;
                    isFromTemplate.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.Firmware;
                }
                else
                {
                    sortColumn.ColumnProperties.IsVisible = true;
                    isFromTemplate.ColumnProperties.IsVisible = false;
                }


                // This checks InternalItems, not the filtered view, so a single-pattern row hidden
                // by the current filter still makes both pattern columns visible.
                patternColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                isShownColumn.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);

                var matchingColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.MatchingName);
                // The matching name column is hidden only under the Firmware filter.
                matchingColumn.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Firmware;

                var directionNBLColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.DirectionAdditionalBedLeft);
                var correctionNBLColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.CorrectionAdditionalBedLeft);
                var overrackingNBLColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.OverrackingAdditionalBedLeft);

                var directionNBRColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.DirectionAdditionalBedRight);
                var correctionNBRColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.CorrectionAdditionalBedRight);
                var overrackingNBRColumn = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.OverrackingAdditionalBedRight);

                var speedAdditionalBedDivided = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.SpeedAdditionalBedDivided);

                var directionAdditionalBedFront = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.DirectionAdditionalBedFront);
                var correctionAdditionalBedFront = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.CorrectionAdditionalBedFront);
                var speedAdditionalBedFront = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.SpeedAdditionalBedFront);
                var overrackingNeedleBedFront = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.OverrackingAdditionalBedFront);

                var directionAdditionalBedRear = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.DirectionAdditionalBedRear);
                var correctionAdditionalBedRear = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.CorrectionAdditionalBedRear);
                var speedAdditionalBedRear = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.SpeedAdditionalBedRear);
                var overrackingNeedleBedRear = ColumnsSource.First(itm => (RackingCorrectionColumns)itm.ColumnIdentification == RackingCorrectionColumns.OverrackingAdditionalBedRear);

                // Only the fifteen additional-bed columns depend on the layout. No additional beds
                // hides all fifteen. Divided beds show the seven left, right and divided speed
                // columns and hide the eight front and rear ones. Undivided beds do the reverse.
                // Any other value shows all fifteen.
                switch (MachineNeedleBedType)
                {
                    // Hides every additional-bed column.
                    case MachineNeedleBedType.WithoutAdditionalNeedlebeds:
                        directionNBLColumn.ColumnProperties.IsVisible = false;
                        correctionNBLColumn.ColumnProperties.IsVisible = false;
                        overrackingNBLColumn.ColumnProperties.IsVisible = false;
                        directionNBRColumn.ColumnProperties.IsVisible = false;
                        correctionNBRColumn.ColumnProperties.IsVisible = false;
                        overrackingNBRColumn.ColumnProperties.IsVisible = false;
                        speedAdditionalBedDivided.ColumnProperties.IsVisible = false;
                        directionAdditionalBedFront.ColumnProperties.IsVisible = false;
                        correctionAdditionalBedFront.ColumnProperties.IsVisible = false;
                        speedAdditionalBedFront.ColumnProperties.IsVisible = false;
                        overrackingNeedleBedFront.ColumnProperties.IsVisible = false;
                        directionAdditionalBedRear.ColumnProperties.IsVisible = false;
                        correctionAdditionalBedRear.ColumnProperties.IsVisible = false;
                        speedAdditionalBedRear.ColumnProperties.IsVisible = false;
                        overrackingNeedleBedRear.ColumnProperties.IsVisible = false;
                        break;

                    // Shows only the left, right and divided speed group.
                    case MachineNeedleBedType.WithDividedAdditionalNeedlebeds:
                        directionNBLColumn.ColumnProperties.IsVisible = true;
                        correctionNBLColumn.ColumnProperties.IsVisible = true;
                        overrackingNBLColumn.ColumnProperties.IsVisible = true;
                        directionNBRColumn.ColumnProperties.IsVisible = true;
                        correctionNBRColumn.ColumnProperties.IsVisible = true;
                        overrackingNBRColumn.ColumnProperties.IsVisible = true;
                        speedAdditionalBedDivided.ColumnProperties.IsVisible = true;
                        directionAdditionalBedFront.ColumnProperties.IsVisible = false;
                        correctionAdditionalBedFront.ColumnProperties.IsVisible = false;
                        speedAdditionalBedFront.ColumnProperties.IsVisible = false;
                        overrackingNeedleBedFront.ColumnProperties.IsVisible = false;
                        directionAdditionalBedRear.ColumnProperties.IsVisible = false;
                        correctionAdditionalBedRear.ColumnProperties.IsVisible = false;
                        speedAdditionalBedRear.ColumnProperties.IsVisible = false;
                        overrackingNeedleBedRear.ColumnProperties.IsVisible = false;
                        break;

                    // Shows only the front and rear group.
                    case MachineNeedleBedType.WithUndividedAdditionalNeedlebeds:
                        directionNBLColumn.ColumnProperties.IsVisible = false;
                        correctionNBLColumn.ColumnProperties.IsVisible = false;
                        overrackingNBLColumn.ColumnProperties.IsVisible = false;
                        directionNBRColumn.ColumnProperties.IsVisible = false;
                        correctionNBRColumn.ColumnProperties.IsVisible = false;
                        overrackingNBRColumn.ColumnProperties.IsVisible = false;
                        speedAdditionalBedDivided.ColumnProperties.IsVisible = false;
                        directionAdditionalBedFront.ColumnProperties.IsVisible = true;
                        correctionAdditionalBedFront.ColumnProperties.IsVisible = true;
                        speedAdditionalBedFront.ColumnProperties.IsVisible = true;
                        overrackingNeedleBedFront.ColumnProperties.IsVisible = true;
                        directionAdditionalBedRear.ColumnProperties.IsVisible = true;
                        correctionAdditionalBedRear.ColumnProperties.IsVisible = true;
                        speedAdditionalBedRear.ColumnProperties.IsVisible = true;
                        overrackingNeedleBedRear.ColumnProperties.IsVisible = true;
                        break;

                    // Used for any value that does not match the three named layouts, for example
                    // one never set from a machine; all fifteen columns are then shown.
                    default:
                        directionNBLColumn.ColumnProperties.IsVisible = true;
                        correctionNBLColumn.ColumnProperties.IsVisible = true;
                        overrackingNBLColumn.ColumnProperties.IsVisible = true;
                        directionNBRColumn.ColumnProperties.IsVisible = true;
                        correctionNBRColumn.ColumnProperties.IsVisible = true;
                        overrackingNBRColumn.ColumnProperties.IsVisible = true;
                        speedAdditionalBedDivided.ColumnProperties.IsVisible = true;
                        directionAdditionalBedFront.ColumnProperties.IsVisible = true;
                        correctionAdditionalBedFront.ColumnProperties.IsVisible = true;
                        speedAdditionalBedFront.ColumnProperties.IsVisible = true;
                        overrackingNeedleBedFront.ColumnProperties.IsVisible = true;
                        directionAdditionalBedRear.ColumnProperties.IsVisible = true;
                        correctionAdditionalBedRear.ColumnProperties.IsVisible = true;
                        speedAdditionalBedRear.ColumnProperties.IsVisible = true;
                        overrackingNeedleBedRear.ColumnProperties.IsVisible = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The null check covers calls made before the constructor body assigns the view, such as
        /// calls during the base constructor. Refresh re-applies the filter and sort first, so
        /// moveTo counts positions in the current visible order. The item that ends up current is
        /// then scrolled into view.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (ListCollectionView == null)
            {
                return;
            }

            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);
            ScrollToItem(ListCollectionView.CurrentItem);
        }

        /// <summary>
        /// Filter changes are applied by swapping the view's predicate in UpdateFilter.
        /// </summary>
        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        /// <summary>
        /// The shared static helper installs CustomSort on this view together with the current data
        /// grid.
        /// </summary>
        protected override void UpdateCustomSortComparer()
        {
            TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        /// <summary>
        /// Returns the position of the current item in the filtered and sorted view, or 0 while no
        /// view exists.
        /// </summary>
        protected override int GetSelectedIndex()
        {
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// filter for setup listing
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            // Any object that is not a racking correction row is excluded.
            if (!(o is TableItemRackingCorrectionsWrapperViewModel itm))
            {
                return false;
            }

            if (itm.IsSubItemVisible)
            {
                if (false /* other version: itm.ItemViewModel.ItemType == TableItemRackingCorrectionType.MasterIndividual */)
                {
                    return false;
                }

                // A row whose sub-item is visible is listed when the item is used, is in setup, or
                // is used in a Sintral function; any one of the three is enough.
                return itm.ItemViewModel.IsUsed || itm.ItemViewModel.IsInSetup ||  itm.ItemViewModel.IsUsedInSintralFunction;
            }

            // Rows whose sub-item is hidden never appear under Setup.
            return false;
        }

        /// <summary>
        /// Derives the needle bed layout from the current machine. Without a project nothing
        /// happens, not even a visibility update. When the machine data has no Attrib, the layout
        /// stays unchanged but the visibility is still recalculated.
        /// </summary>
        private void OnMachineViewModelChanged(object sender, EventArgs e)
        {
            if (PatternProjectDataViewModel != null)
            {
                if (PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib != null)
                {
                    // Exactly two needle bed entries means no additional beds. Any other count,
                    // including zero or one, goes on to the divisibility check. For example, four
                    // entries with IsAdditionalBedDivisible true give
                    // WithDividedAdditionalNeedlebeds.
                    if (PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineNeedleBedViewModel.Count == 2)
                    {
                        MachineNeedleBedType = MachineNeedleBedType.WithoutAdditionalNeedlebeds;
                    }
                    else
                    {
                        MachineNeedleBedType = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineNeedleBedViewModel.IsAdditionalBedDivisible ? MachineNeedleBedType.WithDividedAdditionalNeedlebeds : MachineNeedleBedType.WithUndividedAdditionalNeedlebeds;
                    }
                }

                // Runs whether or not the layout was set, so filter-dependent columns are
                // refreshed as well.
                UpdateColumnVisibility();
            }
        }

        /// <summary>
        /// Assigning Filter makes the view re-evaluate all rows. A filter value not handled here
        /// leaves the previous predicate in place.
        /// </summary>
        private void UpdateFilter()
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.Full:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;

                case TableFilter.Sintral:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;

                case TableFilter.Firmware:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;

                case TableFilter.Setup:
                    // Setup is the only filter with a predicate defined in this class; the others
                    // come from the base.
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Tags that link each column definition to its role. Columns are matched by casting
        /// ColumnIdentification and comparing values, so the order here is not the display order;
        /// for example, IsFromTemplate is last here but is added before IsFavorite.
        /// </summary>
        private enum RackingCorrectionColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatus,
            Key,
            VciIndex,
            SinglePattern,
            ColorPicker,
            IsFirmware,

            /// <summary>
            /// The rear needle bed group is never hidden by the needle bed layout.
            /// </summary>
            DirectionNeedleBedRear,
            CorrectionNeedleBedRear,
            SpeedNeedleBedRear,
            OverrackingNeedleBedRear,

            /// <summary>
            /// The divided additional-bed group: left, right and one shared speed.
            /// </summary>
            DirectionAdditionalBedLeft,
            CorrectionAdditionalBedLeft,
            OverrackingAdditionalBedLeft,
            DirectionAdditionalBedRight,
            CorrectionAdditionalBedRight,
            OverrackingAdditionalBedRight,
            SpeedAdditionalBedDivided,

            /// <summary>
            /// The front undivided additional bed group.
            /// </summary>
            DirectionAdditionalBedFront,
            CorrectionAdditionalBedFront,
            SpeedAdditionalBedFront,
            OverrackingAdditionalBedFront,

            /// <summary>
            /// The rear undivided additional bed group, separate from the rear needle bed group
            /// above.
            /// </summary>
            DirectionAdditionalBedRear,
            CorrectionAdditionalBedRear,
            SpeedAdditionalBedRear,
            OverrackingAdditionalBedRear,

            Description,
            MatchingName,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }
    }
}
