/*
 * Defines the knit-out group of columns for the colour-parameter table grid and fills the option
 * lists behind several combo-box cells. CreateKnitOutColumns adds seven column wrappers to
 * ColumnsSource. Each wrapper names, through Property.NameOf lambdas on DummyItem, the row
 * properties its cells bind to, and passes a Pick method to its cells as the pick action. Each
 * Init method assigns a fresh list of ComboBoxHelperItemViewModel entries to a property, replacing
 * the list it held. Every such list ends with an entry that has a null value, is flagged IsEmpty,
 * and carries the delete-attribute icon and the default text key.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        #region Methods

        /// <summary>
        /// Adds the knit-out columns one after another in the order written here. All seven use
        /// columnGroupKnitOutBrush as background, allow definition in the default row and ignore
        /// the theme for header icons. Three of them start hidden: repetition width, move row
        /// offset and knot column offset.
        /// </summary>
        private void CreateKnitOutColumns()
        {
            // Knit-out direction: the cell shows and edits the row's SelectedItemKnitOutDirection,
            // picked from ItemsKnitOutDirection. The delete command instead targets Direction on
            // the item's KnitOutViewModel directly, and copy/paste goes through
            // CopyPasteKnitOutDirection. The tooltip key is derived from the KnitOutDirection enum
            // type, written fully qualified here.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitOutDirection)
            {
                Binding = Property.NameOf(() => DummyItem.SelectedItemKnitOutDirection),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitOutDirection),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.Direction),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitOutDirectionToolTipDataTemplate,
                    HandlePickAction = PickKnitOutDirection
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutDirection16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(Phx.Components.Data.PatternData.Tables.KnitOutDirection)),
                    CopyPasteBindingPath =  Property.NameOf(() => DummyItem.CopyPasteKnitOutDirection)
                }
            });

            // Knit-out knitting element: the cell binds to the inheritance-aware action identifier
            // on KnitOutViewModel and shows KnitOutKnittingActionSelector as popup content. The
            // drop-down's open state is bound to IsKnitOutKnittingElementSelectorOpen on the row.
            // Unlike the direction column, delete and copy/paste both use the row's own
            // KnitOutKnittingElement property. The header icon size is set explicitly for this
            // 16x24 icon resource, and the tooltip key comes from the KnitOutKe type.
            ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(ColorParameterColumns.KnitOutKnittingElement)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.KnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.KnitOutKnittingActionSelector),
                DataTemplate = DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsKnitOutKnittingElementSelectorOpen),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.KnitOutKnittingElement),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitOutKnittingElementToolTipDataTemplate,
                    HandlePickAction = PickKnitOut
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutTechnicElement16x24",
                    IgnoreThemeForHeaderIcons = true,
                    HeaderIconSize = new Dimension<int>(24,16),
                    TranslationToolTipKey =
                        GetColumnNameTranslationKey(typeof (KnitOutKe)),
                    CopyPasteBindingPath =  Property.NameOf(() => DummyItem.KnitOutKnittingElement)
                }
            });

            // Null constant typed as ComboBoxHelperItemViewModel. It only gives the
            // SelectedValuePath lambda below a typed receiver, so that Property.NameOf can name
            // the Value member.
            const ComboBoxHelperItemViewModel dummy = null;
            // Repetition width: SelectedValuePath is Value, so KnitOutRepetitionWidth on the row
            // receives the chosen entry's Value rather than the entry object.
            // CanDefineKnitOutRepetitionWidth feeds both the enabled and the visible path, so a
            // cell the row cannot define is hidden as well as disabled. The tooltip key is a fixed
            // string rather than one derived from a type.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitOutRepetitionWidth)
            {
                Binding = Property.NameOf(() => DummyItem.KnitOutRepetitionWidth),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.KnittingElementKnitInOutRepetitionWidthDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitOutRepetition),
                SelectedValuePath = Property.NameOf(() => dummy.Value),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitOutRepetitionWidth),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitOutRepetitionWidth),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitOutRepetitionWidthToolTipDataTemplate,
                    HandlePickAction = PickKnitOutRepetitionWidth
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutTechnicElementWidth16x24",
                    IgnoreThemeForHeaderIcons = true,
                    HeaderIconSize = new Dimension<int>(24,16),
                    IsVisible = false,
                    TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipKnittingElementKnitOutRepetionWidth"
                        
                }
            });

            // Move row offset: a numeric column whose cells bind to KnitOutMoveRowOffset and are
            // checked against KnittingElementKnitOutMoveRowOffsetValidation. Its default value is
            // read from MoveRowOffset on the default item's KnitOutViewModel, with
            // OnlyUseDefaultValueInEditMode switched on. As with repetition width, one flag,
            // CanDefineKnitOutMoveRowOffset, controls both whether a cell is enabled and whether
            // it is visible.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.KnitOutMoveRowOffset)
            {
                Binding = Property.NameOf(() => DummyItem.KnitOutMoveRowOffset),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitOutViewModel.MoveRowOffset),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.KnittingElementKnitOutMoveRowOffsetValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitOutMoveRowOffset),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineKnitOutMoveRowOffset),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitOutMoveRowOffsetToolTipDataTemplate,
                    HandlePickAction = PickKnitOutMoveRowOffset
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutRowOffsetCastOff16",
                    IgnoreThemeForHeaderIcons = true,
                    IsVisible = false,
                    TranslationToolTipKey = "YarnCarrierDialog_FPM_HeaderTooltipKnittingElementKnitOutMoveRowOffset"
                }
            });

            // Row placement: built like the direction column. It displays
            // SelectedItemKnitOutRowPlacement from ItemsKnitOutRowPlacement, its delete command
            // targets RowPlacement on KnitOutViewModel, and copy/paste uses
            // CopyPasteKnitOutRowPlacement. It is the only column in this group with a fixed
            // width, 50 device-independent pixels through DataGridLength(50).
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(ColorParameterColumns.KnitOutRowPlacement)
            {
                Binding = Property.NameOf(() => DummyItem.SelectedItemKnitOutRowPlacement),
                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ItemsKnitOutRowPlacement),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.RowPlacement),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnitOutRowPlacementToolTipDataTemplate,
                    HandlePickAction = PickKnitOutRowPlacement
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutOffset16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RowPlacementKnitOut)),
                    Width = new DataGridLength(50),
                    CopyPasteBindingPath =  Property.NameOf(() => DummyItem.CopyPasteKnitOutRowPlacement)
                }
            });

            // Binding or knot at the colour-field end: a knitting-element column like the knit-out
            // one. Its popup content is BindingEndKnittingActionSelector and its open state is
            // IsBindingEndKnittingElementSelectorOpen. Delete and copy/paste both target
            // BindingOrKnotAtColorFieldEndKnittingElement on KnitOutViewModel itself rather than a
            // row property, and its header icon keeps the default size.
            ColumnsSource.Add(new KnittingElementColumnPropertyWrapper(ColorParameterColumns.KnitOutBindingOrKnotAtColorFieldEndKnittingElement)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.BindingEndKnittingActionSelector),
                DataTemplate = DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsBindingEndKnittingElementSelectorOpen),
                DeleteCommandPropertyBinding = Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement),
                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBindingEndKnittingElementToolTipDataTemplate,
                    HandlePickAction = PickKnitOutBindingOrKnot
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutBinding16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(BindingColorFieldEndKe)),
                    CopyPasteBindingPath =  Property.NameOf(() => DummyItem.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement)
                }
            });

            // Knot column offset: a hidden numeric column set up like move row offset. Its default
            // comes from the default item's KnotColumnOffset and its validation from
            // KnotColumnOffsetKnitOutValidation. Its cells are enabled and visible as
            // CanDefineColorFieldEndKnotColumnOffset allows. It is the only column in this group
            // with user sorting turned off.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(ColorParameterColumns.KnitOutKnotColumnOffset)
            {
                Binding = Property.NameOf(() => DummyItem.KnitOutKnotColumnOffset),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.DefaultItemViewModel.ItemViewModel.KnitOutViewModel.KnotColumnOffset),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.KnotColumnOffsetKnitOutValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.CanDefineColorFieldEndKnotColumnOffset),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.CanDefineColorFieldEndKnotColumnOffset),
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorKnotColumnOffsetKnitOutToolTipDataTemplate,
                    HandlePickAction = PickKnitOutKnotColumnOffset
                },
                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    CanUserSort = false,
                    Background = columnGroupKnitOutBrush,
                    HeaderIconResource = "KnitOutKnotOffset16",
                    IgnoreThemeForHeaderIcons = true,
                    IsVisible = false,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(KnotColumnOffsetKnitOut))
                        
                }
            });
        }

        /// <summary>
        /// Builds four choices for the first knitting direction: two directions, Automatic and the
        /// clearing entry. Only the two direction entries set a Color, looked up in
        /// ApplicationSettings.DefaultColors.CarriageDirection by a CarriageDirection value;
        /// Automatic and the clearing entry leave it unset.
        /// </summary>
        private void InitFirstKnittingDirectionItems()
        {
            // A new list and new entry objects are created on each call, so anything still holding
            // the previous list does not see the new one.
            FirstKnittingDirectionItems = new List<ComboBoxHelperItemViewModel>
                                  {
                                      new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.FirstKnittingDirection.ToRight){
                                          Color =
                                              ApplicationSettings.DefaultColors.CarriageDirection[
                                                  Phx.Components.Data.PatternData.State.CarriageDirection.RightToLeft],
                                          TranslationKey = "YarnCarrierDialog_FPM_KnitInToLeft",
                                          IconResource = "StartDirectionToLeft16"
                                      },
                                      new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.FirstKnittingDirection.ToLeft){
                                          Color =
                                              ApplicationSettings.DefaultColors.CarriageDirection[
                                                  Phx.Components.Data.PatternData.State.CarriageDirection.LeftToRight],
                                          TranslationKey = "YarnCarrierDialog_FPM_KnitInToRight",
                                          IconResource = "StartDirectionToRight16"
                                      },
                                      new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.FirstKnittingDirection.Automatic){
                                          IconResource = "AutomaticValue16",
                                          TranslationKey = "YarnCarrierDialog_FPM_Automatic"
                                      },
                                      new ComboBoxHelperItemViewModel(null){
                                          IconResource = "DeleteAttribute16",
                                          TranslationKey = "KnittingElementSelector_Default",
                                          IsEmpty = true
                                      }
                                  };
        }

        /// <summary>
        /// Options for the left-side binding direction: KnitIn, KnitOut and the clearing entry,
        /// with no Automatic choice, unlike the binding-type lists. On this side KnitIn is labelled
        /// as binding to the right and KnitOut as binding to the left.
        /// </summary>
        private void InitLeftBindingDirectionItems()
        {
            LeftBindingDirectionItems = new List<ComboBoxHelperItemViewModel>
                                    {
                                        new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingDirection.KnitIn){
                                            // The constructor argument is the enum value the entry
                                            // stands for. IconResource and TranslationKey only
                                            // name an icon resource and a text key for display, so
                                            // a misspelt key is not caught when compiling.
                                            IconResource = "IntarsiaBindingLeftSideDirectionKnitIn16",
                                            TranslationKey ="YarnCarrierDialog_FPM_LeftBindingToRight"
                                        }, 
                                        new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingDirection.KnitOut){
                                            IconResource = "IntarsiaBindingLeftSideDirectionKnitOut16",
                                            TranslationKey ="YarnCarrierDialog_FPM_LeftBindingToLeft"
                                        }, 
                                        new ComboBoxHelperItemViewModel(null){
                                            IconResource = "DeleteAttribute16",
                                            TranslationKey = "KnittingElementSelector_Default",
                                            IsEmpty = true
                                        }
                                    };
        }

        /// <summary>
        /// Options for the left binding type: On, Off, Automatic and the clearing entry, with
        /// left-side icons and keys. Automatic uses the same AutomaticValue16 icon and
        /// YarnCarrierDialog_FPM_Automatic key as the Automatic entries of the other lists.
        /// </summary>
        private void InitLeftBindingTypeItems()
        {
            LeftBindingTypeItems = new List<ComboBoxHelperItemViewModel>
                               {
                                   new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.On){
                                       IconResource = "IntarsiaBindingOn16",
                                       TranslationKey = "YarnCarrierDialog_FPM_LeftBindingOn"
                                   },
                                   new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.Off){
                                       IconResource = "IntarsiaBindingOff16",
                                       TranslationKey = "YarnCarrierDialog_FPM_LeftBindingOff"
                                   },
                                   new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.Automatic){
                                       IconResource = "AutomaticValue16",
                                       TranslationKey = "YarnCarrierDialog_FPM_Automatic"
                                   },
                                   new ComboBoxHelperItemViewModel(null){
                                       IconResource = "DeleteAttribute16",
                                       TranslationKey = "KnittingElementSelector_Default",
                                       IsEmpty = true
                                   }
                               };
        }

        /// <summary>
        /// Right-side counterpart of the left binding direction list, using the same
        /// BindingDirection values. Here KnitIn is labelled to the left and KnitOut to the right,
        /// mirroring the left-side labels, and the icons are the right-side variants.
        /// </summary>
        private void InitRightBindingDirectionItems()
        {
            RightBindingDirectionItems = new List<ComboBoxHelperItemViewModel>
                                    {
                                        new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingDirection.KnitIn){
                                            IconResource = "IntarsiaBindingRightSideDirectionKnitIn16",
                                            TranslationKey ="YarnCarrierDialog_FPM_RightBindingToLeft"
                                        }, 
                                        new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingDirection.KnitOut){
                                            IconResource = "IntarsiaBindingRightSideDirectionKnitOut16",
                                            TranslationKey = "YarnCarrierDialog_FPM_RightBindingToRight"
                                        }, 
                                        new ComboBoxHelperItemViewModel(null){
                                            IconResource = "DeleteAttribute16",
                                            TranslationKey = "KnittingElementSelector_Default",
                                            IsEmpty = true
                                        }
                                    };
        }

        /// <summary>
        /// Right-side counterpart of the left binding type list: the same On, Off, Automatic and
        /// clearing entries in the same order, but with right-side icons and text keys.
        /// </summary>
        private void InitRightBindingTypeItems()
        {
            RightBindingTypeItems = new List<ComboBoxHelperItemViewModel>
                                {
                                    new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.On){
                                        IconResource = "IntarsiaBindingOnRight16",
                                        TranslationKey = "YarnCarrierDialog_FPM_RightBindingOn"
                                    },
                                    new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.Off){
                                        IconResource = "IntarsiaBindingOffRight16",
                                        TranslationKey = "YarnCarrierDialog_FPM_RightBindingOff"
                                    },
                                    new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.BindingType.Automatic){
                                        IconResource = "AutomaticValue16",
                                        TranslationKey = "YarnCarrierDialog_FPM_Automatic"
                                    },
                                    new ComboBoxHelperItemViewModel(null){
                                        IconResource = "DeleteAttribute16",
                                        TranslationKey = "KnittingElementSelector_Default",
                                        IsEmpty = true
                                    }
                                };
        }

        /// <summary>
        /// Options for swinging the yarn carrier: Left, Right, LeftAndRight, Not, Automatic and the
        /// clearing entry, six in all. Not is a real choice distinct from the trailing entry: it
        /// carries the SwingYc.Not value, whereas the last entry has a null value and is flagged
        /// IsEmpty.
        /// </summary>
        private void InitSwingYcItems()
        {
            SwingYcItems = new List<ComboBoxHelperItemViewModel>
                       {
                           new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.SwingYc.Left){
                               // Each swing entry pairs a yarn-carrier swivel icon with its own
                               // text key. Only Automatic and the clearing entry share their icon
                               // and key with entries in the other lists here.
                               IconResource = "YarnCarrierSwivelToLeft16",
                               TranslationKey = "YarnCarrierDialog_FPM_SwingYcLeft"
                           },
                           new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.SwingYc.Right){
                               IconResource = "YarnCarrierSwivelToRight16",
                               TranslationKey = "YarnCarrierDialog_FPM_SwingYcRight"
                           },
                           new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.SwingYc.LeftAndRight){
                               IconResource = "YarnCarrierSwivelEnabled16",
                               TranslationKey = "YarnCarrierDialog_FPM_SwingYcLeftAndRight"
                           },
                           new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.SwingYc.Not){
                               IconResource = "YarnCarrierNormal16",
                               TranslationKey = "YarnCarrierDialog_FPM_SwingYcNot"
                           },
                           new ComboBoxHelperItemViewModel(Phx.Components.Data.PatternData.Tables.SwingYc.Automatic){
                               IconResource = "AutomaticValue16",
                               TranslationKey = "YarnCarrierDialog_FPM_Automatic"
                           },
                           new ComboBoxHelperItemViewModel(null){
                               IconResource = "DeleteAttribute16",
                               TranslationKey = "KnittingElementSelector_Default",
                               IsEmpty = true
                           }
                       };
        }

        #endregion
    }
}
