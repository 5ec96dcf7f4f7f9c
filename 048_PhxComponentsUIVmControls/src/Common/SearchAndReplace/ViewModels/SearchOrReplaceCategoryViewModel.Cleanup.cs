namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    using Phx.Components.Business;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.VmControls.Common.NewColorSelection;
    using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;

#pragma warning disable IDE1006 // Benennungsstile
#pragma warning disable IDE0060 // Remove unused parameter
#pragma warning disable CA1822 // Mark members as static
#pragma warning disable SA1204 // Static elements should appear before instance elements

    public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Remove all event handler for ICollection Changed
        /// </summary>
        public void Cleanup()
        {
            // Clean up every Item
            foreach (var item in this.Items)
            {
                // Only items that implement ICleanup get cleaned; plain repository items added
                // unwrapped by AddItems are left as they are.
                if (item is ICleanup cleanup)
                {
                    cleanup.Cleanup();
                }
            }

            // The items are cleared only after every wrapper has been cleaned, so no wrapper is
            // dropped while it still holds its handlers.
            this.Items.Clear();

            // set to null
            this.ReplaceControlDataView = null;
            this.ReplaceNeedleDataView = null;
            this.SearchControlDataView = null;
            this.SearchNeedleDataView = null;
            this.ExchangeControlDataView = null;
            this.ExchangeNeedleDataView = null;

            // Each case must detach OnRepositoryChanged from the same collection the handler was
            // attached to for that attribute. A kind that attaches a handler but has no matching
            // case here keeps this view model alive through the repository's collection.
            switch (this.DrawingAttribute)
            {
                // ID = 1 Sintral Yarn Shift Definition -> ITableItemsSintralYarnShiftDefCollection
                // other version: case DrawingAttributeKind.Yarns:
                //     {
                //         // For yarns the handler sits on the arrangement's Collection rather than
                //         // on Items. The repository is also cleaned up here, because this view
                //         // model owns that arrangement wrapper.
                //         if (this.Repository is IColorArrangementCollectionViewModel arrangementClean)
                //         {
                //             // The handler is removed before the arrangement is cleaned up, so no
                //             // change raised during that cleanup reaches this view model.
                //             arrangementClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                //             arrangementClean.Cleanup();
                //         }

                //         break;
                //     }
                // ID = 3 Carriage Speed -> ITableItemsCarriageSpeedCollection
                case DrawingAttributeKind.CarriageSpeed:
                    {
                        // Each type test guards the detach. If the repository is null or of
                        // another type, nothing is removed and the case ends quietly.
                        if (this.Repository is ITableCarriageSpeedViewModel speedViewmodel)
                        {
                            speedViewmodel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 7 Cycle -> ITableItemsCycleCollection
                // Hint: Only for Compatibility reasons
                // other version: case DrawingAttributeKind.CycleSymbol:
                //     {
                //         if (this.Repository is ITableCycleViewModel cycleViewmodel)
                //         {
                //             cycleViewmodel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 19 Sintral Knitting Module (With Condition and Entry Arrangement) -> KnittingArrangeElementCollection
                // other version: case DrawingAttributeKind.SintralElementTest:
                // All of these kinds share one repository shape, so the handler is removed from
                // its Collection in the same way.
                // other version: case DrawingAttributeKind.TestKnitSeg:
                // other version: case DrawingAttributeKind.TestYarn:
                // other version: case DrawingAttributeKind.SintralArrangementTest:
                // other version: case DrawingAttributeKind.SintralElement:
                //     {
                //         if (this.Repository is IModuleArrangementCollectionViewModel arrangementElementClean)
                //         {
                //             arrangementElementClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 27 RackingCorrection -> ITableItemsRackingCorrectionCollection
                // other version: case DrawingAttributeKind.MovementCorrection:
                //     {
                //         if (this.Repository is ITableRackingCorrectionViewModel rackingCorrectionViewModel)
                //         {
                //             rackingCorrectionViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 28 Distance -> RackingDistanceCollection
                // other version: case DrawingAttributeKind.Distance:
                // The distance kinds detach nothing here, so no collection handler is removed for
                // them.
                // other version: case DrawingAttributeKind.Georgien:
                // other version: case DrawingAttributeKind.Italien:
                // other version: case DrawingAttributeKind.UserDefindetDist1:
                // other version: case DrawingAttributeKind.UserDefindetDist2:
                // other version: case DrawingAttributeKind.FranzoesischerTableDist:
                // other version: case DrawingAttributeKind.DanischerTableDist:
                // other version: case DrawingAttributeKind.SchwedischerTableDist:
                // other version: case DrawingAttributeKind.UserDefindetTableDist1:
                //     break;

                // ID = 30 TakeDown Main Table -> ITableItemsTakeDownMainCollection
                // other version: case DrawingAttributeKind.TableAbschlag:
                //     {
                //         if (this.Repository is ITableTakeDownMainViewModel takeDownMainTableViewModel)
                //         {
                //             takeDownMainTableViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 33 Reclaiming Programmed -> TableItemsReclaimingCollection
                // other version: case DrawingAttributeKind.TableClaiming:
                // The main and additional reclaiming kinds share one reclaiming table view model.
                // other version: case DrawingAttributeKind.TableClaimingAdditional:
                //     {
                //         if (this.Repository is ITableReclaimingViewModel reclaimingViewModel)
                //         {
                //             reclaimingViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 39 Sintral Table - TableItemsSintralTableCollection
                // other version: case DrawingAttributeKind.SintralTablePrint:
                //     {
                //         if (this.Repository is ITableSintralPrintViewModel tableSintralPrint)
                //         {
                //             tableSintralPrint.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 40 Stitch Length
                // ID = 41 Weft Introduction Length
                // other version: case DrawingAttributeKind.Stitch:
                // Stitch length and weft introduction length share one table view model type.
                // other version: case DrawingAttributeKind.WeftIntroductionLength:
                //     {
                //         if (this.Repository is ITableStitchLengthViewModel stitchLength)
                //         {
                //             stitchLength.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 42 Stitch Length Second
                // ID = 43 Weft Introduction Length Second
                // other version: case DrawingAttributeKind.StitchSecond:
                // The second stitch and weft lengths share their own table view model type, which
                // is distinct from the first.
                // other version: case DrawingAttributeKind.WeftIntroductionLengthSecond:
                //     {
                //         if (this.Repository is ITableStitchLengthSecondViewModel stitchLengthSecond)
                //         {
                //             stitchLengthSecond.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 85 Form Border Color -> FormBorderColorCollection
                // other version: case DrawingAttributeKind.BorderFarbe:
                //     {
                //         if (this.Repository is ITableFormBorderColorViewModel borderColorViewModel)
                //         {
                //             borderColorViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 31 TakeDown Auxiliary Table -> ITableItemsTakeDownAuxiliaryCollection
                // other version: case DrawingAttributeKind.TableAbschlagNebentisch:
                //     {
                //         if (this.Repository is ITableTakeDownAuxiliaryViewModel takeDownAuxiliaryViewModel)
                //         {
                //             takeDownAuxiliaryViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 32 Sintral TakeDown Tables -> ITableItemsSintralAbschlagTablesCollection
                // other version: case DrawingAttributeKind.TableAbschlagSintral:
                //     {
                //         // The Sintral takedown kind is tested against the same main takedown
                //         // interface as TableAbschlag, so both detach from a main takedown table's
                //         // Items.
                //         if (this.Repository is ITableTakeDownMainViewModel takeDownSintralMainTableViewModel)
                //         {
                //             takeDownSintralMainTableViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 34 Sintral Reclaiming Programmed -> TableItemsReclaimingCollection
                // other version: case DrawingAttributeKind.SintralTableClaiming:
                // The Sintral reclaiming kinds detach the same way as the non-Sintral reclaiming
                // kinds.
                // other version: case DrawingAttributeKind.SintralTableClaimingAdditional:
                //     {
                //         if (this.Repository is ITableReclaimingViewModel reclaimingViewModel)
                //         {
                //             reclaimingViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 54 Yarn Change Tube Instructions -> ITableItemsYciCollection
                // other version: case DrawingAttributeKind.YarnChangeInstruction:
                //     {
                //         if (this.Repository is ITableYciViewModel yciViewModel)
                //         {
                //             yciViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 56 Button Change Instruction ->  ITableItemsYdiCollection
                // other version: case DrawingAttributeKind.YarnBtnInstruction:
                //     {
                //         if (this.Repository is ITableYdiViewModel ydiViewModel)
                //         {
                //             ydiViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 58 Yarn Presser Foot Instruction ->  ITableItemsYpiCollection
                // other version: case DrawingAttributeKind.YarnPresserFootInstruction:
                //     {
                //         if (this.Repository is ITableYpiViewModel ypiViewModel)
                //         {
                //             ypiViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 59 Needle Colors -> NadelfarbeUndZiffer
                // ID = 60 Color Selection -> FarbeUndZiffer
                // other version: case DrawingAttributeKind.NeedleColorPitch:
                case DrawingAttributeKind.Color:
                    {
                        // For colors no handler is removed; the selection view model is cleaned up
                        // as a whole.
                        if (this.Repository is ColorSelectionViewModel viewModel)
                        {
                            viewModel.Cleanup();
                        }

                        break;
                    }

                // ID = 38 Sintral-Knitting Segment -> KnittingElementViewModel
                // other version: case DrawingAttributeKind.Segment:
                //     {
                //         // For segments the selector controller is cleaned up as a whole instead of
                //         // having a collection handler removed.
                //         if (this.Repository is SearchAndReplaceKnittingElementSelectorController viewModel)
                //         {
                //             viewModel.Cleanup();
                //         }

                //         break;
                //     }

                // ID = 62 Row Range Mark -> RowMarkCollection
                // other version: case DrawingAttributeKind.RowRange:
                //     {
                //         if (this.Repository is ITableRowRangeMarkViewModel rowRangeViewModel)
                //         {
                //             rowRangeViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 66 Row Sintral Function Call -> RowSintralFunctionCallCollection
                case DrawingAttributeKind.SintralFunction:
                    {
                        if (this.Repository is ITableRowSintralFunctionCallViewModel rowSintralFunctionCallViewModel)
                        {
                            rowSintralFunctionCallViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 86 Form Marks -> FormMarksCollection
                // other version: case DrawingAttributeKind.FormMarken:
                //     {
                //         if (this.Repository is ITableFormMarksViewModel formMarksViewModel)
                //         {
                //             formMarksViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 21 Needle Bearing Collection -> NeedleBearingCollection
                // other version: case DrawingAttributeKind.FournisseurIndex:
                //     {
                //         if (this.Repository is ITableFournisseurIndexViewModel fournisseurIndexViewModel)
                //         {
                //             fournisseurIndexViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // ID = 90 Needle Bed Distance -> NeedleBederDistanceCollection
                case DrawingAttributeKind.NeedleBedDistance:
                    {
                        if (this.Repository is ITableNeedleBedDistanceViewModel needleBederDistanceViewModel)
                        {
                            needleBederDistanceViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 37  Sintral-Knitting Arrangement-> KnittingArrangeElementCollection
                // other version: case DrawingAttributeKind.Arrangement:
                // The test and marker kinds use the same arrangement collection as Arrangement,
                // but the repository itself is not cleaned up, unlike for yarns.
                // other version: case DrawingAttributeKind.TestField:
                // other version: case DrawingAttributeKind.TestMarkerSeg:
                // other version: case DrawingAttributeKind.TestMarkerArr:
                //     {
                //         if (this.Repository is IModuleArrangementCollectionViewModel arrangementTestClean)
                //         {
                //             arrangementTestClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                //         }

                //         break;
                //     }

                // These kinds, together with None, Undefined and any value not listed, need no
                // detach step, so Cleanup ends after the items and data views are released.
                // other version: case DrawingAttributeKind.SintralFuncAufruf:
                // other version: case DrawingAttributeKind.SintralFuncPlus1:
                // other version: case DrawingAttributeKind.SintralFuncPlus2:
                // other version: case DrawingAttributeKind.SintralFuncPlus3:
                // other version: case DrawingAttributeKind.SintralFunc:
                // other version: case DrawingAttributeKind.MouvKorrigiertAbsatz:
                // other version: case DrawingAttributeKind.RackingIndex:
                // other version: case DrawingAttributeKind.SintralTableLine:
                // other version: case DrawingAttributeKind.SintralTableCustomValues:
                // other version: case DrawingAttributeKind.ZwischenTabelleFwL:
                // other version: case DrawingAttributeKind.ZwischenTabelleBwL:
                // other version: case DrawingAttributeKind.MaschText:
                // other version: case DrawingAttributeKind.NadelbettAbstand:
                // other version: case DrawingAttributeKind.NadelbettAbstandParameter:
                // other version: case DrawingAttributeKind.GeorgienNadelbettAbstand:
                // other version: case DrawingAttributeKind.KartierungSintralIndex:
                // other version: case DrawingAttributeKind.ProgrammiertesRackingParameter:
                // other version: case DrawingAttributeKind.Zusatzflaeche:
                // other version: case DrawingAttributeKind.Nadelverteilung:
                // other version: case DrawingAttributeKind.Kantenvertraeglichkeit:
                // other version: case DrawingAttributeKind.CAD5bits:
                // other version: case DrawingAttributeKind.NeedleBarsDistanceParameter:
                // other version: case DrawingAttributeKind.GeorgienNadelbettDistanzabstand:
                // other version: case DrawingAttributeKind.BelegteKartenTabelle:
                // other version: case DrawingAttributeKind.EinrueckenIndex:
                // other version: case DrawingAttributeKind.IntarsiaIndex:
                // other version: case DrawingAttributeKind.SintralIndex:
                // other version: case DrawingAttributeKind.ProgrammedKnittingElements:
                // other version: case DrawingAttributeKind.WarengaenIndex:
                // other version: case DrawingAttributeKind.Warengang:
                // other version: case DrawingAttributeKind.GeneralChangeInstruction:
                // other version: case DrawingAttributeKind.Gewichtsparameter:
                case DrawingAttributeKind.None:
                // other version: case DrawingAttributeKind.SintralTableRowheight:
                // other version: case DrawingAttributeKind.SintralTableCycle:
                // other version: case DrawingAttributeKind.SintralTableCarriageSpeed:
                // other version: case DrawingAttributeKind.SintralTablePresserFoot:
                // other version: case DrawingAttributeKind.SintralTableKnittingElement:
                // other version: case DrawingAttributeKind.SintralTableSelector:
                // other version: case DrawingAttributeKind.SintralTableYarn:
                // other version: case DrawingAttributeKind.SintralTableWithExtendedFunction:
                // other version: case DrawingAttributeKind.SintralTableWithMaxPatternPack:
                // other version: case DrawingAttributeKind.SintralTableWithMaxPatternZero:
                // other version: case DrawingAttributeKind.SintralTableWithMaxPatternOne:
                // other version: case DrawingAttributeKind.SintralTable:
                // other version: case DrawingAttributeKind.SintralTableZeroCycle:
                // other version: case DrawingAttributeKind.Undefined:
                // other version: case DrawingAttributeKind.NadelbettAbstandString:
                // other version: case DrawingAttributeKind.RacklageIndex:
                // other version: case DrawingAttributeKind.GeorgienNadelbettAbstandString:
                // other version: case DrawingAttributeKind.Program:
                // other version: case DrawingAttributeKind.ProgramManufacture:
                // other version: case DrawingAttributeKind.ProgramTest:
                // other version: case DrawingAttributeKind.EntnahmeProgramIndex:
                // other version: case DrawingAttributeKind.LeaveOutIndex:
                // other version: case DrawingAttributeKind.BringInIndex:
                // other version: case DrawingAttributeKind.SemiFasonIndex:
                // other version: case DrawingAttributeKind.ShadesWithYarn:
                // other version: case DrawingAttributeKind.ProgrammiertesRackingIndex:
                // other version: case DrawingAttributeKind.CabinState:
                // other version: case DrawingAttributeKind.ImageBackground:
                // other version: case DrawingAttributeKind.FussanpassungIndex:
                // other version: case DrawingAttributeKind.ChartDefinition:
                // other version: case DrawingAttributeKind.EinrueckProgramIndex:
                // other version: case DrawingAttributeKind.NoSintral:
                default:
                    break;
            }
        }

        /// <summary>
        /// The lookup goes through the global status resolved from the container on every call, so
        /// this static helper only works after dependency injection is set up.
        /// </summary>
        public static ControlDataKind GetControlDataKind(DrawingAttributeKind drawingAttribute) => DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.GetControlDataKind(drawingAttribute);

        #region Language Switch

        /// <summary>
        /// Only the notification is raised. Bindings re-read DisplayName, so the name must be
        /// computed when it is read rather than stored.
        /// </summary>
        public void OnLanguageChanged()
        {
            this.OnPropertyChanged(() => this.DisplayName);
        }

        #endregion Language Switch

        /// <summary>
        /// This reads through ParentViewModel each time, so it needs a parent to be set.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel.PatternProjectDataViewModel;

        #region private members

        /// <summary>
        /// Each item is wrapped according to the category's kind, and the flags are checked in a
        /// fixed order: knitting element, then color arrangement, then knitting arrangement. If
        /// more than one flag is true, the first match wins.
        /// </summary>
        private void AddItems(IEnumerable<IRepositoryBindingBase> newItems)
        {
            foreach (var item in newItems)
            {
                if (this.IsKnittingElement)
                {
                    // This cast throws InvalidCastException if the repository yields an item of
                    // another type while IsKnittingElement is set.
                    this.Items.Add(new SearchAndReplaceKnittingElementItemViewModel((IModuleLocalViewModel)item));
                }
                else if (this.IsColorArrangeElement)
                {
                    this.Items.Add(new SearchAndReplaceColorArrangeElementItemViewModel((IColorArrangementLocalViewModel)item));
                }
                else if (this.IsKnittingArrangeElement)
                {
                    this.Items.Add(new SearchAndReplaceKnittingArrangeElementItemViewModel((IModuleArrangementLocalViewModel)item));
                }
                else
                {
                    // Items of other kinds are added unwrapped. Cleanup still cleans them if they
                    // implement ICleanup.
                    this.Items.Add(item);
                }
            }
        }

        #endregion private members
    }
}
