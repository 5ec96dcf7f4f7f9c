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
                case DrawingAttributeKind.Yarns:
                    {
                        // For yarns the handler sits on the arrangement's Collection rather than
                        // on Items. The repository is also cleaned up here, because this view
                        // model owns that arrangement wrapper.
                        if (this.Repository is IColorArrangementCollectionViewModel arrangementClean)
                        {
                            // The handler is removed before the arrangement is cleaned up, so no
                            // change raised during that cleanup reaches this view model.
                            arrangementClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                            arrangementClean.Cleanup();
                        }

                        break;
                    }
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
                case DrawingAttributeKind.CycleSymbol:
                    {
                        if (this.Repository is ITableCycleViewModel cycleViewmodel)
                        {
                            cycleViewmodel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 19 Sintral Knitting Module (With Condition and Entry Arrangement) -> KnittingArrangeElementCollection
                case DrawingAttributeKind.SintralElementTest:
                // All of these kinds share one repository shape, so the handler is removed from
                // its Collection in the same way.
                case DrawingAttributeKind.TestKnitSeg:
                case DrawingAttributeKind.TestYarn:
                case DrawingAttributeKind.SintralArrangementTest:
                case DrawingAttributeKind.SintralElement:
                    {
                        if (this.Repository is IModuleArrangementCollectionViewModel arrangementElementClean)
                        {
                            arrangementElementClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 27 RackingCorrection -> ITableItemsRackingCorrectionCollection
                case DrawingAttributeKind.MovementCorrection:
                    {
                        if (this.Repository is ITableRackingCorrectionViewModel rackingCorrectionViewModel)
                        {
                            rackingCorrectionViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 28 Distance -> RackingDistanceCollection
                case DrawingAttributeKind.Distance:
                // The distance kinds detach nothing here, so no collection handler is removed for
                // them.
                case DrawingAttributeKind.Georgien:
                case DrawingAttributeKind.Italien:
                case DrawingAttributeKind.UserDefindetDist1:
                case DrawingAttributeKind.UserDefindetDist2:
                case DrawingAttributeKind.FranzoesischerTableDist:
                case DrawingAttributeKind.DanischerTableDist:
                case DrawingAttributeKind.SchwedischerTableDist:
                case DrawingAttributeKind.UserDefindetTableDist1:
                    break;

                // ID = 30 TakeDown Main Table -> ITableItemsTakeDownMainCollection
                case DrawingAttributeKind.TableAbschlag:
                    {
                        if (this.Repository is ITableTakeDownMainViewModel takeDownMainTableViewModel)
                        {
                            takeDownMainTableViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 33 Reclaiming Programmed -> TableItemsReclaimingCollection
                case DrawingAttributeKind.TableClaiming:
                // The main and additional reclaiming kinds share one reclaiming table view model.
                case DrawingAttributeKind.TableClaimingAdditional:
                    {
                        if (this.Repository is ITableReclaimingViewModel reclaimingViewModel)
                        {
                            reclaimingViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 39 Sintral Table - TableItemsSintralTableCollection
                case DrawingAttributeKind.SintralTablePrint:
                    {
                        if (this.Repository is ITableSintralPrintViewModel tableSintralPrint)
                        {
                            tableSintralPrint.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 40 Stitch Length
                // ID = 41 Weft Introduction Length
                case DrawingAttributeKind.Stitch:
                // Stitch length and weft introduction length share one table view model type.
                case DrawingAttributeKind.WeftIntroductionLength:
                    {
                        if (this.Repository is ITableStitchLengthViewModel stitchLength)
                        {
                            stitchLength.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 42 Stitch Length Second
                // ID = 43 Weft Introduction Length Second
                case DrawingAttributeKind.StitchSecond:
                // The second stitch and weft lengths share their own table view model type, which
                // is distinct from the first.
                case DrawingAttributeKind.WeftIntroductionLengthSecond:
                    {
                        if (this.Repository is ITableStitchLengthSecondViewModel stitchLengthSecond)
                        {
                            stitchLengthSecond.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 85 Form Border Color -> FormBorderColorCollection
                case DrawingAttributeKind.BorderFarbe:
                    {
                        if (this.Repository is ITableFormBorderColorViewModel borderColorViewModel)
                        {
                            borderColorViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 31 TakeDown Auxiliary Table -> ITableItemsTakeDownAuxiliaryCollection
                case DrawingAttributeKind.TableAbschlagNebentisch:
                    {
                        if (this.Repository is ITableTakeDownAuxiliaryViewModel takeDownAuxiliaryViewModel)
                        {
                            takeDownAuxiliaryViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 32 Sintral TakeDown Tables -> ITableItemsSintralAbschlagTablesCollection
                case DrawingAttributeKind.TableAbschlagSintral:
                    {
                        // The Sintral takedown kind is tested against the same main takedown
                        // interface as TableAbschlag, so both detach from a main takedown table's
                        // Items.
                        if (this.Repository is ITableTakeDownMainViewModel takeDownSintralMainTableViewModel)
                        {
                            takeDownSintralMainTableViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 34 Sintral Reclaiming Programmed -> TableItemsReclaimingCollection
                case DrawingAttributeKind.SintralTableClaiming:
                // The Sintral reclaiming kinds detach the same way as the non-Sintral reclaiming
                // kinds.
                case DrawingAttributeKind.SintralTableClaimingAdditional:
                    {
                        if (this.Repository is ITableReclaimingViewModel reclaimingViewModel)
                        {
                            reclaimingViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 54 Yarn Change Tube Instructions -> ITableItemsYciCollection
                case DrawingAttributeKind.YarnChangeInstruction:
                    {
                        if (this.Repository is ITableYciViewModel yciViewModel)
                        {
                            yciViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 56 Button Change Instruction ->  ITableItemsYdiCollection
                case DrawingAttributeKind.YarnBtnInstruction:
                    {
                        if (this.Repository is ITableYdiViewModel ydiViewModel)
                        {
                            ydiViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 58 Yarn Presser Foot Instruction ->  ITableItemsYpiCollection
                case DrawingAttributeKind.YarnPresserFootInstruction:
                    {
                        if (this.Repository is ITableYpiViewModel ypiViewModel)
                        {
                            ypiViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 59 Needle Colors -> NadelfarbeUndZiffer
                // ID = 60 Color Selection -> FarbeUndZiffer
                case DrawingAttributeKind.NeedleColorPitch:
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
                case DrawingAttributeKind.Segment:
                    {
                        // For segments the selector controller is cleaned up as a whole instead of
                        // having a collection handler removed.
                        if (this.Repository is SearchAndReplaceKnittingElementSelectorController viewModel)
                        {
                            viewModel.Cleanup();
                        }

                        break;
                    }

                // ID = 62 Row Range Mark -> RowMarkCollection
                case DrawingAttributeKind.RowRange:
                    {
                        if (this.Repository is ITableRowRangeMarkViewModel rowRangeViewModel)
                        {
                            rowRangeViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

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
                case DrawingAttributeKind.FormMarken:
                    {
                        if (this.Repository is ITableFormMarksViewModel formMarksViewModel)
                        {
                            formMarksViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // ID = 21 Needle Bearing Collection -> NeedleBearingCollection
                case DrawingAttributeKind.FournisseurIndex:
                    {
                        if (this.Repository is ITableFournisseurIndexViewModel fournisseurIndexViewModel)
                        {
                            fournisseurIndexViewModel.Items.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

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
                case DrawingAttributeKind.Arrangement:
                // The test and marker kinds use the same arrangement collection as Arrangement,
                // but the repository itself is not cleaned up, unlike for yarns.
                case DrawingAttributeKind.TestField:
                case DrawingAttributeKind.TestMarkerSeg:
                case DrawingAttributeKind.TestMarkerArr:
                    {
                        if (this.Repository is IModuleArrangementCollectionViewModel arrangementTestClean)
                        {
                            arrangementTestClean.Collection.RemoveCollectionChanged(this.OnRepositoryChanged);
                        }

                        break;
                    }

                // These kinds, together with None, Undefined and any value not listed, need no
                // detach step, so Cleanup ends after the items and data views are released.
                case DrawingAttributeKind.SintralFuncAufruf:
                case DrawingAttributeKind.SintralFuncPlus1:
                case DrawingAttributeKind.SintralFuncPlus2:
                case DrawingAttributeKind.SintralFuncPlus3:
                case DrawingAttributeKind.SintralFunc:
                case DrawingAttributeKind.MouvKorrigiertAbsatz:
                case DrawingAttributeKind.RackingIndex:
                case DrawingAttributeKind.SintralTableLine:
                case DrawingAttributeKind.SintralTableCustomValues:
                case DrawingAttributeKind.ZwischenTabelleFwL:
                case DrawingAttributeKind.ZwischenTabelleBwL:
                case DrawingAttributeKind.MaschText:
                case DrawingAttributeKind.NadelbettAbstand:
                case DrawingAttributeKind.NadelbettAbstandParameter:
                case DrawingAttributeKind.GeorgienNadelbettAbstand:
                case DrawingAttributeKind.KartierungSintralIndex:
                case DrawingAttributeKind.ProgrammiertesRackingParameter:
                case DrawingAttributeKind.Zusatzflaeche:
                case DrawingAttributeKind.Nadelverteilung:
                case DrawingAttributeKind.Kantenvertraeglichkeit:
                case DrawingAttributeKind.CAD5bits:
                case DrawingAttributeKind.NeedleBarsDistanceParameter:
                case DrawingAttributeKind.GeorgienNadelbettDistanzabstand:
                case DrawingAttributeKind.BelegteKartenTabelle:
                case DrawingAttributeKind.EinrueckenIndex:
                case DrawingAttributeKind.IntarsiaIndex:
                case DrawingAttributeKind.SintralIndex:
                case DrawingAttributeKind.ProgrammedKnittingElements:
                case DrawingAttributeKind.WarengaenIndex:
                case DrawingAttributeKind.Warengang:
                case DrawingAttributeKind.GeneralChangeInstruction:
                case DrawingAttributeKind.Gewichtsparameter:
                case DrawingAttributeKind.None:
                case DrawingAttributeKind.SintralTableRowheight:
                case DrawingAttributeKind.SintralTableCycle:
                case DrawingAttributeKind.SintralTableCarriageSpeed:
                case DrawingAttributeKind.SintralTablePresserFoot:
                case DrawingAttributeKind.SintralTableKnittingElement:
                case DrawingAttributeKind.SintralTableSelector:
                case DrawingAttributeKind.SintralTableYarn:
                case DrawingAttributeKind.SintralTableWithExtendedFunction:
                case DrawingAttributeKind.SintralTableWithMaxPatternPack:
                case DrawingAttributeKind.SintralTableWithMaxPatternZero:
                case DrawingAttributeKind.SintralTableWithMaxPatternOne:
                case DrawingAttributeKind.SintralTable:
                case DrawingAttributeKind.SintralTableZeroCycle:
                case DrawingAttributeKind.Undefined:
                case DrawingAttributeKind.NadelbettAbstandString:
                case DrawingAttributeKind.RacklageIndex:
                case DrawingAttributeKind.GeorgienNadelbettAbstandString:
                case DrawingAttributeKind.Program:
                case DrawingAttributeKind.ProgramManufacture:
                case DrawingAttributeKind.ProgramTest:
                case DrawingAttributeKind.EntnahmeProgramIndex:
                case DrawingAttributeKind.LeaveOutIndex:
                case DrawingAttributeKind.BringInIndex:
                case DrawingAttributeKind.SemiFasonIndex:
                case DrawingAttributeKind.ShadesWithYarn:
                case DrawingAttributeKind.ProgrammiertesRackingIndex:
                case DrawingAttributeKind.CabinState:
                case DrawingAttributeKind.ImageBackground:
                case DrawingAttributeKind.FussanpassungIndex:
                case DrawingAttributeKind.ChartDefinition:
                case DrawingAttributeKind.EinrueckProgramIndex:
                case DrawingAttributeKind.NoSintral:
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
