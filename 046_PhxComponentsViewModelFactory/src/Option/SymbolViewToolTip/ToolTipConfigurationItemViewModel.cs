/*
 * Wraps one tool tip configuration data record for binding and derives display values from it.
 * Category, Type and SortIndex read and write straight through to the record and raise a change
 * notification only when the value really changes. Preview builds a sample text for the entry: it
 * switches on Category, casts Type to the matching kind enum, and reads the first rows of tables
 * or control data lists from the primary pattern project view model, which it gets from the
 * factory on every access. An entry without a parent counts as a reference entry, and the
 * table-based samples are skipped for it. CategoryViewModel and TypeViewModel look up display
 * items in factory-supplied lists by matching value.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

/// <summary>
/// Keeps no editable state of its own apart from the parent link; every editable value lives in the
/// wrapped record. Two view models built over the same record therefore read each other's writes,
/// but only the one that wrote raises a notification.
/// </summary>
public class ToolTipConfigurationItemViewModel : BindingBase, IToolTipConfigurationItemViewModel
{
    /// <summary>
    /// Stores both arguments as given, without checks. A null parent is allowed and makes the entry
    /// a reference entry in Preview. The data record is needed by every property getter, so a null
    /// record fails with a null reference exception on the first read of Category, Type or
    /// SortIndex.
    /// </summary>
    public ToolTipConfigurationItemViewModel(ToolTipConfigurationViewModel parentViewModel,
                                             ToolTipConfigurationItemData toolTipConfigurationItemData)
    {
        ParentViewModel = parentViewModel;
        ToolTipConfigurationItemData = toolTipConfigurationItemData;
    }

    /// <summary>
    /// Null marks a reference entry. Because this is a plain settable property, assigning it later
    /// changes how Preview behaves on its next read, but raises no notification of its own.
    /// </summary>
    [CanBeNull]
    public ToolTipConfigurationViewModel ParentViewModel { get; set; }

    /// <summary>
    /// Evaluated again on every read rather than cached, so each use inside Preview goes back to
    /// the factory. The cast to the concrete Factory type throws an invalid cast exception if the
    /// static factory is some other implementation.
    /// </summary>
    public PatternProjectDataViewModel PatternProjectDataViewModel
        => ((Factory)ViewModel.Factory).GetPrimaryPatternProjectDataViewModel();

    /// <summary>
    /// Reads and writes the record's category. CategoryViewModel, Preview and TypeViewModel are
    /// recomputed from this value each time they are read, so they pick up a change on their next
    /// read.
    /// </summary>
    public ToolTipConfigurationCategory Category
    {
        get => ToolTipConfigurationItemData.Category;
        set
        {
            // The equality guard stops a redundant write and a redundant change notification when
            // bindings push back the value they just read.
            if (Category == value)
            {
                return;
            }


            ToolTipConfigurationItemData.Category = value;
            // Raised only after the record has been updated, so a handler that reads Category sees
            // the new value.
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// A linear search of the factory's category item list on every read. It yields null when no
    /// item carries the current category.
    /// </summary>
    public IToolTipConfigurationCategoryItemViewModel? CategoryViewModel
        => ViewModel.Factory.GetToolTipConfigurationCategoryViewModel().Items
            .FirstOrDefault(itm => itm.Value == Category);

    /// <summary>
    /// Always computed on demand from the current Category, Type, parent and pattern data; nothing
    /// is cached. Columns inside a sample are separated by a space and a tab, and a two-line sample
    /// uses a newline followed by a space. Any category or kind that no case below handles, and any
    /// case whose data is missing, ends at the final return with the empty string.
    /// </summary>
    public string? Preview
    {
        get
        {
            // Only the main stitch-length case appends to this accumulator; every other case
            // returns its own string or breaks out to return it empty.
            var preview = string.Empty;
            // Entries without a parent are reference entries. Most table-based cases check this
            // flag and skip their sample for such entries, while the control data list cases and
            // the knitting element name case ignore it.
            var isReference = ParentViewModel is null;

            // Any category value not listed here skips every case and goes straight to returning
            // the empty preview.
            switch (Category)
            {
                case ToolTipConfigurationCategory.NeedleData:
                    {
                        // Assumes Type holds a needle kind whenever Category is needle data;
                        // Category and Type must therefore be kept consistent.
                        var needleDataKind = (ToolTipConfigurationNeedleKind)Type;

                        // Only stitch length front and rear, the second stitch length pair, and
                        // knitting element name produce a sample. Every other needle kind breaks
                        // out with an empty preview.
                        switch (needleDataKind)
                        {
                            // These needle kinds have no sample, and their preview is the empty
                            // string.
                            // case ToolTipConfigurationNeedleKind.ContrastElementStitchLength: (other version)
                            //     break;
                            // case ToolTipConfigurationNeedleKind.StitchLengthOfFrontAuxiliaryBed: (other version)
                            //     break;
                            // case ToolTipConfigurationNeedleKind.StitchLengthOfRearAuxiliaryBed: (other version)
                            //     break;
                            // case ToolTipConfigurationNeedleKind.TransferPitchKnitting: (other version)
                            //     break;
                            // case ToolTipConfigurationNeedleKind.RemainingTransferNeedlesKnitting: (other version)
                            // {
                            //     // This is a fixed sample value shown in place of real pattern
                            //     // data.
                            //     return "36";
                            // }
                            // case ToolTipConfigurationNeedleKind.RemainingTransferNeedles: (other version)
                            // {
                            //     // The translated resource text is returned as the sample. The
                            //     // null-forgiving operator assumes the lookup always yields an
                            //     // object.
                            //     return Translation["FrontStitchTransferToolwinButton"]
                            //                     .ToString()!;
                            // }
                            // case ToolTipConfigurationNeedleKind.RemainingOverwriteNeedles: (other version)
                            // {
                            //     return Translation["SymbolId_ExecuteRowOverwriteRef"]
                            //                     .ToString()!;
                            // }
                            // case ToolTipConfigurationNeedleKind.AuxiliaryRowIn: (other version)
                            // {
                            //     return Translation["SymbolId_NeedleAreaStart"]
                            //                     .ToString()!;
                            // }
                            case ToolTipConfigurationNeedleKind.StitchLengthFront:
                            // Front and rear share one sample, built from the first two rows of
                            // the main stitch-length table.
                            case ToolTipConfigurationNeedleKind.StitchLengthRear:
                            {
                                // A reference entry skips the table and ends with an empty
                                // preview.
                                if (!isReference)
                                {
                                    var tableStitchLengthViewModel =
                                        PatternProjectDataViewModel.TableStitchLengthViewModel;

                                    // Needs at least two rows. With exactly one row the code falls
                                    // through to the break, so the preview stays empty even though
                                    // a row exists.
                                    if (tableStitchLengthViewModel.Items.Count > 1)
                                    {
                                        var first = tableStitchLengthViewModel.Items.First();
                                        // Despite the name, this is the second row, not the final
                                        // one. For rows A, B and C the sample shows A and B.
                                        var last = tableStitchLengthViewModel.Items.Skip(1).First();

                                        // A row contributes a line only if its current
                                        // needle-point value view model is set. The first line
                                        // ends with a newline and a space, so the second row's
                                        // line starts on its own line.
                                        if (first.MainNodeViewModel.CurrentNpMmValueViewModel is not null)
                                        {
                                            preview += first.IndicatorText +
                                                       $" \t{first.MainNodeViewModel.CurrentNpMmValueViewModel.NpValue}" +
                                                       $" \t{first.MainNodeViewModel.Description}" +
                                                       "\n ";
                                        }

                                        if (last.MainNodeViewModel.CurrentNpMmValueViewModel is not null)
                                        {
                                            preview += last.IndicatorText +
                                                       $" \t{last.MainNodeViewModel.CurrentNpMmValueViewModel.NpValue}" +
                                                       $" \t{last.MainNodeViewModel.Description}";
                                        }

                                        // Returns here even if neither row contributed. In that
                                        // case the result is the empty string, the same as the
                                        // fallback.
                                        return preview;
                                    }
                                }

                                break;
                            }
                            // The second stitch-length pair shares a single-line sample taken from
                            // the first row of the second table, using that row's plain Value
                            // rather than a needle-point value.
                            case ToolTipConfigurationNeedleKind.StitchLengthSecondFront:
                            case ToolTipConfigurationNeedleKind.StitchLengthSecondRear:
                            {
                                if (!isReference)
                                {
                                    var tableStitchLengthSecondViewModel =
                                        PatternProjectDataViewModel.TableStitchLengthSecondViewModel;

                                    // An empty second table, like a reference entry, leaves the
                                    // preview empty.
                                    if (tableStitchLengthSecondViewModel.Items.Any())
                                    {
                                        var item = tableStitchLengthSecondViewModel.Items.First();

                                        return item.IndicatorText +
                                               $" \t{item.MainNodeViewModel.Value}" +
                                               $" \t{item.MainNodeViewModel.Description}";
                                    }
                                }

                                break;
                            }
                            // This case does not check the reference flag, so reference entries
                            // also show the first element name of the default drawing folder.
                            case ToolTipConfigurationNeedleKind.KnittingElementName:
                            {
                                // Picks the first folder whose id equals the default drawing
                                // folder constant. If no folder matches, the result is null and
                                // the case breaks out with an empty preview.
                                var folder = PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders
                                                                        .FirstOrDefault(itm =>
                                                                             itm.Id == ConstantId
                                                                                 .DefaultDrawingFolderId);

                                if (folder is not null && folder.Elements.Any())
                                {
                                    // A null element name becomes the empty string, so this branch
                                    // never returns null.
                                    return folder.Elements.First().Name ?? "";
                                }

                                break;
                            }
                        }

                        break;
                    }
                // Assumes Type holds a control kind whenever Category is control data. Kinds
                // without a case below break out to the empty preview.
                case ToolTipConfigurationCategory.ControlData:
                    switch ((ToolTipConfigurationControlKind)Type)
                    {
                        // case ToolTipConfigurationControlKind.SpeedValue: (other version)
                        //     break;
                        // This is a fixed sample number, since no table provides this value.
                        // case ToolTipConfigurationControlKind.Fs4Value: (other version)
                        // {
                        //     return "168";
                        // }
                        // case ToolTipConfigurationControlKind.Fs5Value: (other version)
                        // {
                        //     return "47";
                        // }
                        case ToolTipConfigurationControlKind.CarriageDirection:
                        {
                            // This and the other control data list cases do not check the
                            // reference flag, so reference entries show them as well. A fresh item
                            // list is created on every read, and First throws if that list is
                            // empty.
                            return PatternProjectDataViewModel.ControlDataCarriageDirectionViewModel
                                                              .CreateNewEditableItems()
                                                              .First().IndicatorText;
                        }
                        case ToolTipConfigurationControlKind.KnittingSystem:
                        {
                            return PatternProjectDataViewModel.ControlDataKnittingSystemViewModel
                                                              .CreateNewEditableItems()
                                                              .First().IndicatorText;
                        }
                        case ToolTipConfigurationControlKind.HoldDownRear:
                        {
                            return PatternProjectDataViewModel.ControlDataHoldDownRearViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        // Takes the last generated item, unlike the rear hold-down case above,
                        // which takes the first.
                        case ToolTipConfigurationControlKind.HoldDownFront:
                        {
                            return PatternProjectDataViewModel.ControlDataHoldDownFrontViewModel
                                                              .CreateNewEditableItems().Last().IndicatorText;
                        }
                        case ToolTipConfigurationControlKind.PresserFootE:
                        {
                            return PatternProjectDataViewModel.ControlDataPresserFootEViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        case ToolTipConfigurationControlKind.PresserFootW:
                        {
                            return PatternProjectDataViewModel.ControlDataPresserFootWViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        case ToolTipConfigurationControlKind.PresserFootS:
                        {
                            return PatternProjectDataViewModel.ControlDataPresserFootSViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        // Shows four columns from the first take-down table row: the index, a
                        // translated header text, a value, and the description. It is empty for
                        // reference entries and for an empty table.
                        case ToolTipConfigurationControlKind.TakeDownMain:
                        {
                            if (!isReference)
                            {
                                var tableStitchLengthViewModel =
                                    PatternProjectDataViewModel.TableTakeDownMainViewModel;

                                if (tableStitchLengthViewModel.Items.Any())
                                {
                                    var item = tableStitchLengthViewModel.Items.First();

                                    // The third column depends on the machine data. When a pattern
                                    // collection exists and the band take-down option is enabled,
                                    // it shows the belt action; otherwise the plain Value is used.
                                    if (PatternProjectDataViewModel.PatternCollectionViewModel is not null &&
                                        PatternProjectDataViewModel.PatternCollectionViewModel!.MachineDataViewModel
                                            .MachineBandTakeDownViewModel.IsEnabled)
                                    {
                                        return $"{item.WMFIndex}" +
                                               $" \t{Translation["WMHeaderTables"]}" +
                                               $" \t{item.MainNodeViewModel.BeltAction}" +
                                               $" \t{item.MainNodeViewModel.Description}";
                                    }

                                    // This is the fallback when there is no pattern collection or
                                    // band take-down is disabled.
                                    return $"{item.WMFIndex}" +
                                           $" \t{Translation["WMHeaderTables"]}" +
                                           $" \t{item.MainNodeViewModel.Value}" +
                                           $" \t{item.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        case ToolTipConfigurationControlKind.TakeDownMainOpen:
                        {
                            return PatternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        // Uses FirstOrDefault instead of an Any check, with the same outcome: an
                        // empty auxiliary take-down table gives an empty preview.
                        case ToolTipConfigurationControlKind.TakeDownAuxiliary:
                        {
                            if (!isReference)
                            {
                                var first = PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.Items
                                                                       .FirstOrDefault();

                                if (first is not null)
                                {
                                    // The columns are the index, a translated header, the rotation
                                    // speed and the description.
                                    return first.WPFIndex +
                                           $" \t{Translation["WPlusEqualsHeaderTables"]}" +
                                           $" \t{first.MainNodeViewModel.RotationSpeed}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        case ToolTipConfigurationControlKind.Comb:
                        {
                            return PatternProjectDataViewModel.ControlDataCombViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        // Shows the first carriage speed row as indicator, speed and description.
                        // It is empty for reference entries or an empty table.
                        case ToolTipConfigurationControlKind.CarriageSpeed:
                        {
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableCarriageSpeedViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.IndicatorText +
                                           $" \t{first.MainNodeViewModel.Speed}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        // case ToolTipConfigurationControlKind.YarnTensionIdle: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         // This reads the main stitch-length table, the same source as the
                        //         // wrap-time knit case below, so both show the same first-row
                        //         // preview.
                        //         var vm = PatternProjectDataViewModel.TableStitchLengthViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.CurrentNpMmValueViewModel?.NpValue}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        // case ToolTipConfigurationControlKind.WrapTimeKnit: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         var vm = PatternProjectDataViewModel.TableStitchLengthViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.CurrentNpMmValueViewModel?.NpValue}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        // case ToolTipConfigurationControlKind.WrapTimeKnitSecond: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         // This case and the idle case below both use the first row of the
                        //         // second stitch-length table.
                        //         var vm = PatternProjectDataViewModel.TableStitchLengthSecondViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.Value}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        // case ToolTipConfigurationControlKind.WrapTimeIdleSecond: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         var vm = PatternProjectDataViewModel.TableStitchLengthSecondViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.Value}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        // case ToolTipConfigurationControlKind.SecondYarnBeforeBreak: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         // This case and the reclaiming case below share the first
                        //         // reclaiming row, so their previews are identical.
                        //         var vm = PatternProjectDataViewModel.TableReclaimingViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.Value}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        // case ToolTipConfigurationControlKind.SecondReclaiming: (other version)
                        // {
                        //     if (!isReference)
                        //     {
                        //         var vm = PatternProjectDataViewModel.TableReclaimingViewModel;

                        //         if (vm.Items.Any())
                        //         {
                        //             var first = vm.Items.First();

                        //             return first.IndicatorText +
                        //                    $" \t{first.MainNodeViewModel.Value}" +
                        //                    $" \t{first.MainNodeViewModel.Description}";
                        //         }
                        //     }

                        //     break;
                        // }
                        case ToolTipConfigurationControlKind.Cycles:
                        {
                            // Shows the first cycle table row as indicator, value and description.
                            // It is empty for reference entries or an empty table.
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableCycleViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.IndicatorText +
                                           $" \t{first.MainNodeViewModel.Value}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        // This and the next two cases all read the first row of the same racking
                        // correction table and differ only in which bed's direction and correction
                        // columns they show. The first column is that row's index rather than an
                        // indicator text.
                        case ToolTipConfigurationControlKind.RackingCorrection:
                        {
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableRackingCorrectionViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.VciIndex +
                                           $" \t{first.MainNodeViewModel.DirectionNeedleBedRearViewModel.DisplayText}" +
                                           $" \t{first.MainNodeViewModel.CorrectionNeedleBedRear}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        // Uses the additional front bed direction display text and correction
                        // amount.
                        case ToolTipConfigurationControlKind.RackingCorrectionAdditionalFront:
                        {
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableRackingCorrectionViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.VciIndex +
                                           $" \t{first.MainNodeViewModel.DirectionAdditionalBedFrontViewModel.DisplayText}" +
                                           $" \t{first.MainNodeViewModel.CorrectionAdditionalBedFront}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        // Uses the additional rear bed direction display text and correction
                        // amount.
                        case ToolTipConfigurationControlKind.RackingCorrectionAdditionalRear:
                        {
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableRackingCorrectionViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.VciIndex +
                                           $" \t{first.MainNodeViewModel.DirectionAdditionalBedRearViewModel.DisplayText}" +
                                           $" \t{first.MainNodeViewModel.CorrectionAdditionalBedRear}" +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                        // Takes the first generated item. The front counterpart below takes the
                        // last one instead.
                        case ToolTipConfigurationControlKind.RackingAdditionalRearValue:
                        {
                            return PatternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel
                                                              .CreateNewEditableItems().First().IndicatorText;
                        }
                        // Takes the last generated item, unlike the rear value case above. First
                        // and Last both throw if the generated list is empty.
                        case ToolTipConfigurationControlKind.RackingAdditionalFrontValue:
                        {
                            return PatternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel
                                                              .CreateNewEditableItems().Last().IndicatorText;
                        }
                        // case ToolTipConfigurationControlKind.RearBedContrastThread: (other version)
                        // {
                        //     return PatternProjectDataViewModel.ControlDataYcPresetViewModel
                        //                                       .CreateNewEditableItems().First().IndicatorText;
                        // }
                        case ToolTipConfigurationControlKind.Ypi:
                        {
                            // The only two-column sample: the first row's index and its
                            // description.
                            if (!isReference)
                            {
                                var vm = PatternProjectDataViewModel.TableYpiViewModel;

                                if (vm.Items.Any())
                                {
                                    var first = vm.Items.First();

                                    return first.YpiIndex +
                                           $" \t{first.MainNodeViewModel.Description}";
                                }
                            }

                            break;
                        }
                    }

                    // Control kinds without a matching case, and table cases that found no data,
                    // end here with the empty preview.
                    break;
                // No case in this switch returns, so every drawing type ends with the empty
                // preview.
                case ToolTipConfigurationCategory.Drawing:
                    // The cast still runs, so Type must hold a drawing type when Category is
                    // drawing.
                    switch ((ToolTipConfigurationDrawingType)Type)
                    {
                        // An undefined drawing type has no sample and gives an empty preview.
                        // case ToolTipConfigurationDrawingType.Undefined: (other version)
                        //     break;
                        // case ToolTipConfigurationDrawingType.WideStrip: (other version)
                        //     // Drawing-type previews are always fixed literals with tab-separated
                        //     // columns. None of them reads the pattern, so reference and
                        //     // non-reference entries look the same.
                        //     return "> 24 \t ^ 24 D";
                        // case ToolTipConfigurationDrawingType.SmallStrip: (other version)
                        //     return "> 26 \t ^ 28 T";

                        // case ToolTipConfigurationDrawingType.StrictlyInTheBeginning: (other version)
                        //     return "X 1.40 \t Y 0.65";
                        // case ToolTipConfigurationDrawingType.SmallSymmetricTransfer: (other version)
                        //     return "X 24 \t Y 24";
                        // case ToolTipConfigurationDrawingType.SmallStripTransfer: (other version)
                        //     return "X 26 \t Y 28";
                        // case ToolTipConfigurationDrawingType.ContrastElementReferenceVyymm: (other version)
                        //     return "25 <|";
                        // case ToolTipConfigurationDrawingType.SymmetricTransfer: (other version)
                        //     // The embedded newline makes this a two-line preview.
                        //     return "X 24 \t Y 24\n X 32 \t Y 45";
                        // case ToolTipConfigurationDrawingType.StrictlyInTheBeginningDark: (other version)
                        //     return "X 1.40 \t Y 0.65\n X 10.80 \t Y 10.48";
                        // case ToolTipConfigurationDrawingType.AuxiliaryBedStitchOpen: (other version)
                        //     return "25";
                        // case ToolTipConfigurationDrawingType.AuxiliaryBedStitchClosed: (other version)
                        //     return "X 24 Y 24";
                        // case ToolTipConfigurationDrawingType.StitchClosedWithRow: (other version)
                        //     return "X 1.40 Y 0.75";
                        // case ToolTipConfigurationDrawingType.IdleStitch: (other version)
                        //     return "2";

                        // case ToolTipConfigurationDrawingType.KnittingList: (other version)
                        //     return "X 24 Y 24";
                        // case ToolTipConfigurationDrawingType.ExtraLargeKnittingList: (other version)
                        //     return "X 44 Y 65";
                        // case ToolTipConfigurationDrawingType.ReferenceList: (other version)
                        //     return "X 24 Y 24";

                        // case ToolTipConfigurationDrawingType.SubStriploeschung: (other version)
                        //     return "X 1.40 Y 0.65";
                        // case ToolTipConfigurationDrawingType.VZUSchleifengroesse: (other version)
                        //     return "< 20";
                        // case ToolTipConfigurationDrawingType.FSchleifengroesse: (other version)
                        //     return "< 20.00";
                    }

                    break;
            }

            // Either the empty string set at the start, or an accumulated value when the
            // stitch-length case built none and broke out. Every successful sample returns
            // earlier.
            return preview;
        }
    }

    /// <summary>
    /// Reads and writes the record's sort index, limited to the unsigned 16-bit range 0 to 65535.
    /// It uses the same compare, write and notify order as Category.
    /// </summary>
    public ushort SortIndex
    {
        get => ToolTipConfigurationItemData.SortIndex;
        set
        {
            if (SortIndex == value)
            {
                return;
            }


            // The record is updated before the notification, so listeners that read SortIndex see
            // the new value.
            ToolTipConfigurationItemData.SortIndex = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Set once in the constructor and never replaced. Every editable property reads and writes
    /// through this record, so it is the single source of truth for the entry's configuration.
    /// </summary>
    public ToolTipConfigurationItemData ToolTipConfigurationItemData { get; }

    /// <summary>
    /// Typed as the general Enum so it can hold a needle kind, a control kind or a drawing type.
    /// Preview and TypeViewModel cast it according to Category, so a new Category needs a Type of
    /// the matching enum.
    /// </summary>
    public Enum Type
    {
        get => ToolTipConfigurationItemData.Type;
        set
        {
            if (Type == value)
            {
                return;
            }


            // Stored in the record before the notification is raised, in the same order as the
            // other setters.
            ToolTipConfigurationItemData.Type = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Looks up the display item for the current Type in the factory list that belongs to the
    /// current Category. The result is null when no item in that list matches.
    /// </summary>
    public IToolTipRepositoryItem? TypeViewModel
    {
        get
        {
            switch (Category)
            {
                case ToolTipConfigurationCategory.NeedleData:
                {
                    // The cast relies on Type being a needle kind while Category is needle data.
                    var needleDataKind = (ToolTipConfigurationNeedleKind)Type;
                    return ViewModel.Factory.GetToolTipConfigurationNeedleKindViewModel().Items
                                    .FirstOrDefault(itm => itm.Value == needleDataKind);
                }
                case ToolTipConfigurationCategory.ControlData:
                {
                    // The cast relies on Type being a control kind while Category is control data.
                    var controlDataKind = (ToolTipConfigurationControlKind)Type;
                    return ViewModel.Factory.GetToolTipConfigurationControlKindViewModel().Items
                                    .FirstOrDefault(itm => itm.Value == controlDataKind);
                }
                case ToolTipConfigurationCategory.Drawing:
                {
                    // The cast relies on Type being a drawing type while Category is drawing.
                    var drawingType = (ToolTipConfigurationDrawingType)Type;
                    return ViewModel.Factory.GetToolTipConfigurationDrawingTypeViewModel().Items
                                    .FirstOrDefault(itm => itm.Value == drawingType);
                }
                // A category outside the three handled ones has no kind list, so no type display
                // item exists for it.
                default:
                    return null;
            }
        }
    }
}
