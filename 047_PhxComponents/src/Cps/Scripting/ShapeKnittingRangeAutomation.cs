/*
 * Lets scripts set the properties of one knitting range item of a shape collection, either by
 * value or by name. The constructor resolves both objects from Automation.DataPool by Guid. Each
 * setter then either writes a value straight onto the knitting range item, or looks up a named
 * entry in a table or repository of the pattern project and stores its key. A failed lookup prints
 * the name, and usually the available choices, to the console and returns false instead of
 * throwing. When Automation.IsLog is set, each setter first echoes its call to the console.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data.PatternData;

namespace Cps.Scripting
{
    /// <summary>
    /// The interface is implemented explicitly, so its members can only be reached through an
    /// IShapeKnittingRangeAutomation or IAutomationBase reference.
    /// </summary>
    internal class ShapeKnittingRangeAutomation : IShapeKnittingRangeAutomation
    {
        /// <summary>
        /// Supplies the pattern project, grading tables and repository folders where names are
        /// looked up; it is only read here, never assigned after construction.
        /// </summary>
        private readonly Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel ShapeCollection;
        /// <summary>
        /// The item every setter writes its result to.
        /// </summary>
        private readonly Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange.ITableItemKnittingRangeViewModel KnittingRangeItem;

        /// <summary>
        /// Both ids must name objects of the expected types in Automation.DataPool; the as casts
        /// yield null otherwise, and the setters dereference these fields without a check.
        /// </summary>
        internal ShapeKnittingRangeAutomation(Guid idShapeCollection, Guid idKnittingRangeItem)
        {
            ShapeCollection = Automation.DataPool[idShapeCollection] as Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel;
            KnittingRangeItem = Automation.DataPool[idKnittingRangeItem] as Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange.ITableItemKnittingRangeViewModel;
        }

        /// <summary>
        /// Builds the help text from the IShapeKnittingRangeAutomation interface through
        /// Automation.HelpByRefelection, not from this class.
        /// </summary>
        string IAutomationBase.Help() => Automation.HelpByRefelection<IShapeKnittingRangeAutomation>();

        void IShapeKnittingRangeAutomation.SetYarnColor(ushort yarnColorNumber)
        {
            if (Automation.IsLog)
                Console.WriteLine($@"IShapeKnittingRangeAutomation.SetYarnColor( {yarnColorNumber} )");
            // Wraps the raw number in a Key16 with no range or existence check, so any ushort
            // value is accepted.
            KnittingRangeItem.YarnColorKey = new Phx.Components.Data.Key16(yarnColorNumber);
        }
        void IShapeKnittingRangeAutomation.SetRoundedOnTours(bool flag)
        {
            if (Automation.IsLog)
                Console.WriteLine($@"IShapeKnittingRangeAutomation.SetRoundedOnTours( {flag} )");
            KnittingRangeItem.IsRoundedOnTours = flag;
        }
        bool IShapeKnittingRangeAutomation.SetFillElement(string fillElementName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetFillElement( " + fillElementName + " )");

            // Confirms that the pattern project has a folder with the fixed filling element id
            // before searching it; without that folder the method returns false and prints
            // nothing.
            Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder.IKnittingActionFolderViewModel? fillingElementFolder =
                ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders.FirstOrDefault(
                    (e) => e.Id == Phx.Components.Data.ConstantId.FillingElementFolderId);
            Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IRepositoryCollectionViewModel repositoryCollectionViewModel = ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel;
            if(fillingElementFolder == null)
            {
                return false;
            }
            // Searches that same folder again by exact, case-sensitive name; on a miss the
            // available names are printed and false is returned.
            UnionKeKeyOrId foundFillingKe = SearchKeInRepositoryFolder(repositoryCollectionViewModel, Phx.Components.Data.ConstantId.FillingElementFolderId, fillElementName);
            if(foundFillingKe.IsEmpty)
            {
                ListKesInRepositoryFolder(repositoryCollectionViewModel, Phx.Components.Data.ConstantId.FillingElementFolderId);
                return false;
            }
            
            // Stores the found key as the fill and sets FillPatternElementKeyOrId to Guid.Empty
            // alongside it.
            KnittingRangeItem.FillId = foundFillingKe;
            KnittingRangeItem.FillPatternElementKeyOrId = Guid.Empty;
            // Unlike the other setters, this one also passes the item to UpdateKnittingRange,
            // naming FillId as the changed property; the two assignments above must come first so
            // the update sees the new values.
            Phx.DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ShapeService.ShapingBase.KnittingRangeBusiness.UpdateKnittingRange(KnittingRangeItem, Phx.Components.Data.PatternData.Tables.TableItemRefKnittingRangeProperties.FillId);

            return true;
        }

        bool IShapeKnittingRangeAutomation.SetColorArrangement(string colorArrangementName)
        {
            // Depth-first search: a directory's own color arrangements are compared first, then
            // each subdirectory is searched in order, and the first match is returned; the ordinal
            // case-insensitive comparison lets 'Stripe' match 'STRIPE'.
            Phx.Components.Data.IRepositoryColorArrangement? RecursiveSearch(Phx.Components.Data.IRepositoryDirectory sourceDirectory)
            {
                foreach (Phx.Components.Data.IRepositoryColorArrangement item in sourceDirectory.ColorArrangements)
                {
                    if (String.Compare(item.Name, colorArrangementName, StringComparison.OrdinalIgnoreCase) == 0)
                        return item;
                }
                foreach (Phx.Components.Data.IRepositoryDirectory directory in sourceDirectory.Directories)
                {
                    Phx.Components.Data.IRepositoryColorArrangement? startA = RecursiveSearch(directory);
                    if (startA != null)
                        return startA;
                }

                return null;
            }

            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetColorArrangement( " + colorArrangementName + " )");

            //'re-use' color arrangement for current pattern, by local name instead of the full name with solution, pattern, scope
            foreach (Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData colorArrangementData in ShapeCollection.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection.ColorArrangements)
            {
                // Compares against the translated text of the stored name id, so a script uses the
                // displayed name rather than the id; the first matching arrangement of the pattern
                // is used as is.
                if (String.Compare(Phx.Translation.TranslationManager.GetTextByGID(colorArrangementData.MetaData.Name), colorArrangementName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The key always carries AllNeedles and NotMirrored, whatever the arrangement;
                    // the repository branch below builds its key the same way.
                    KnittingRangeItem.ColorArrangementKey = new Phx.Components.Data.KeKey16(colorArrangementData.Key, Phx.Components.Data.PatternData.KnittingTechnology.AllNeedles, Phx.Components.Data.PatternData.MirrorKind.NotMirrored);
                    return true;
                }
            }
            // search in repository
            Phx.Components.Data.IRepositoryProvider repositoryProvider = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.IRepositoryProvider>();
            // Reached only when the pattern holds no arrangement of that name: the local depot is
            // searched first, and the shared root only if nothing was found there and the root is
            // not null.
            Phx.Components.Data.IRepositoryColorArrangement? repositoryColorArrangement = RecursiveSearch(repositoryProvider.LocalDepotRoot);
            if (repositoryColorArrangement == null && repositoryProvider.ShareRootDirectory != null)
                repositoryColorArrangement = RecursiveSearch(repositoryProvider.ShareRootDirectory);
            // A hit without ColorArrangementData counts as not found; this message is printed even
            // when IsLog is off, and no list of choices follows it.
            if (repositoryColorArrangement?.ColorArrangementData == null)
            {
                Console.WriteLine("ColorArrangement '" + colorArrangementName + "' not found!");
                return false;
            }
            // Localizes the repository arrangement into the pattern's own collection and returns
            // the result through colorArrangementData2, whose key is then stored; the last
            // argument is passed as true.
            Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.Localizing.ILocalizer>().LocalizeColorArrangement(repositoryColorArrangement.ColorArrangementData,
                                                                      ShapeCollection.PatternProjectDataViewModel.ColorArrangementCollectionViewModel.ColorArrangementCollection,
                                                                      out Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData colorArrangementData2,
                                                                      true);
            KnittingRangeItem.ColorArrangementKey = new Phx.Components.Data.KeKey16(colorArrangementData2.Key, Phx.Components.Data.PatternData.KnittingTechnology.AllNeedles, Phx.Components.Data.PatternData.MirrorKind.NotMirrored);

            return true;
        }

        bool IShapeKnittingRangeAutomation.SetStitchDensity(string stitchDensityName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetStitchDensity( " + stitchDensityName + " )");

            // Exact, case-sensitive match on Description; if names repeat, the first entry wins.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity.ITableItemStitchDensityViewModel? stitchDensityItem = ShapeCollection.GradingDataViewModel.TableStitchDensityViewModel.Items.FirstOrDefault((e) => e.Description == stitchDensityName);
            if (stitchDensityItem == null)
            {
                // On a miss, the name and every available description are printed, regardless of
                // IsLog.
                Console.WriteLine("Density '" + stitchDensityName + "' not found!");
                Console.WriteLine("Possible density Items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity.ITableItemStitchDensityViewModel item in ShapeCollection.GradingDataViewModel.TableStitchDensityViewModel.Items)
                {
                    Console.WriteLine("- '" + item.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.StitchDensityKey = stitchDensityItem.Key;
            return true;
        }

        void IShapeKnittingRangeAutomation.SetRepeatFillElement(int repeatFactor)
        {
            if (Automation.IsLog)
                Console.WriteLine($@"IShapeKnittingRangeAutomation.SetRepeatFillElement( {repeatFactor} )");
            // Stored unchanged; zero or negative factors are not rejected here.
            KnittingRangeItem.Factor = repeatFactor;
        }

        bool IShapeKnittingRangeAutomation.SetHeightByMeasurement(string measurementName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetHeightByMeasurement( " + measurementName + " )");

            Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement.ITableMeasurementViewModel measurementViewModel = ShapeCollection.GradingDataViewModel.TableMeasurementViewModel;
            Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula.ITableFormulaViewModel formulaViewModel = ShapeCollection.GradingDataViewModel.TableFormulaViewModel;

            // The name is looked up in both the measurement table and the formula table, so one
            // call can serve either kind of height source.
            Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement.ITableItemMeasurementViewModel? measurementItem = measurementViewModel.Items.FirstOrDefault((e) => e.Description == measurementName);
            Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula.ITableItemFormulaViewModel? formulaItem = formulaViewModel.Items.FirstOrDefault((e) => e.Description == measurementName);
            if (measurementItem == null && formulaItem == null)
            {
                Console.WriteLine("Measurement '" + measurementName + "' not found!");
                Console.WriteLine("Possible Measurement-Items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement.ITableItemMeasurementViewModel item in measurementViewModel.Items)
                {
                    Console.WriteLine("- '" + item.Description + "'");
                }
                Console.WriteLine("Possible Formula-Items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula.ITableItemFormulaViewModel item in formulaViewModel.Items)
                {
                    Console.WriteLine("- '" + item.Description + "'");
                }
                return false;
            }
            // If both tables hold the name, the measurement wins. Only one of the two keys is
            // written and the other keeps its previous value. The null-forgiving operator relies
            // on the check above: reaching the else means measurementItem is null, so formulaItem
            // cannot be.
            if (measurementItem != null)
                KnittingRangeItem.HeightByMeasurementKey = measurementItem.Key;
            else
                KnittingRangeItem.HeightByFormulaKey = formulaItem!.Key;

            return true;
        }

        bool IShapeKnittingRangeAutomation.SetStitchLengthFront(string stitchLengthName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetStitchLengthFront( " + stitchLengthName + " )");

            // Front and rear search the same stitch length table by the description of each item's
            // main node, so one name can serve both sides.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemStitchLengthViewModel? stitchLengthItem = ShapeCollection.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault((e) => e.MainNodeViewModel.Description == stitchLengthName);
            if (stitchLengthItem == null)
            {
                Console.WriteLine("Stitch length front '" + stitchLengthName + "' not found!");
                Console.WriteLine("Possible stich length items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemStitchLengthViewModel item in ShapeCollection.PatternProjectDataViewModel.TableStitchLengthViewModel.Items)
                {
                    Console.WriteLine("- '" + item.MainNodeViewModel.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.StitchLengthFrontKey = stitchLengthItem.Key;
            return true;
        }

        bool IShapeKnittingRangeAutomation.SetStitchLengthRear(string stitchLengthName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetStitchLengthRear( " + stitchLengthName + " )");

            // Same lookup as SetStitchLengthFront; only the message text and the key written
            // differ.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemStitchLengthViewModel? stitchLengthItem = ShapeCollection.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault((e) => e.MainNodeViewModel.Description == stitchLengthName);
            if (stitchLengthItem == null)
            {
                Console.WriteLine("Stitch length rear '" + stitchLengthName + "' not found!");
                Console.WriteLine("Possible stich length items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef.ITableItemStitchLengthViewModel item in ShapeCollection.PatternProjectDataViewModel.TableStitchLengthViewModel.Items)
                {
                    Console.WriteLine("- '" + item.MainNodeViewModel.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.StitchLengthRearKey = stitchLengthItem.Key;
            return true;
        }

        bool IShapeKnittingRangeAutomation.SetTakeDown(string takeDownName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetTakeDown( " + takeDownName + " )");

            // Matched on the main node description, exact and case-sensitive, with the first entry
            // winning.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemTakeDownMainViewModel? takeDownItem = ShapeCollection.PatternProjectDataViewModel.TableTakeDownMainViewModel.Items.FirstOrDefault((e) => e.MainNodeViewModel.Description == takeDownName);
            if (takeDownItem == null)
            {
                Console.WriteLine("Takedown '" + takeDownName + "' not found!");
                Console.WriteLine("Possible takedown items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemTakeDownMainViewModel item in ShapeCollection.PatternProjectDataViewModel.TableTakeDownMainViewModel.Items)
                {
                    Console.WriteLine("- '" + item.MainNodeViewModel.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.TakeDownMainKey = takeDownItem.Key;
            return true;
        }

        bool IShapeKnittingRangeAutomation.SetTakeDownAuxiliary(string takeDownName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetTakeDownAuxiliary( " + takeDownName + " )");

            // Searches the auxiliary takedown table, separate from the main one used by
            // SetTakeDown, so a name valid there may fail here.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableItemTakeDownAuxiliaryViewModel? takeDownAuxiliaryMainItem = ShapeCollection.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.Items.FirstOrDefault((e) => e.MainNodeViewModel.Description == takeDownName);
            if (takeDownAuxiliaryMainItem == null)
            {
                Console.WriteLine("Auxiliary takedown '" + takeDownName + "' not found!");
                Console.WriteLine("Possible auxiliary takedown items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableItemTakeDownAuxiliaryViewModel item in ShapeCollection.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.Items)
                {
                    Console.WriteLine("- '" + item.MainNodeViewModel.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.TakeDownAuxiliaryKey = takeDownAuxiliaryMainItem.Key;
            return true;
        }

        bool IShapeKnittingRangeAutomation.SetCarriageSpeed(string carriageSpeedName)
        {
            if (Automation.IsLog)
                Console.WriteLine(@"IShapeKnittingRangeAutomation.SetCarriageSpeed( " + carriageSpeedName + " )");

            // Same name-to-key pattern as the takedown setters, run against the carriage speed
            // table.
            Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef.ITableItemCarriageSpeedViewModel? carriageSpeedItem = ShapeCollection.PatternProjectDataViewModel.TableCarriageSpeedViewModel.Items.FirstOrDefault((e) => e.MainNodeViewModel.Description == carriageSpeedName);
            if (carriageSpeedItem == null)
            {
                Console.WriteLine("Carriage speed '" + carriageSpeedName + "' not found!");
                Console.WriteLine("Possible carriage speed items:");
                foreach (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef.ITableItemCarriageSpeedViewModel item in ShapeCollection.PatternProjectDataViewModel.TableCarriageSpeedViewModel.Items)
                {
                    Console.WriteLine("- '" + item.MainNodeViewModel.Description + "'");
                }
                return false;
            }

            KnittingRangeItem.CarriageSpeedKey = carriageSpeedItem.Key;
            return true;
        }

        /// <summary>
        /// Returns the KeyOrId of the element named keName in the given repository folder, or a
        /// default-constructed UnionKeKeyOrId when the folder or the name is missing.
        /// </summary>
        private UnionKeKeyOrId SearchKeInRepositoryFolder(Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IRepositoryCollectionViewModel repoViewModel, Guid repoFolderGuid, string keName)
        {
            Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder.IKnittingActionFolderViewModel? repositoryFolder =
                repoViewModel.Folders.FirstOrDefault(
                (e) => e.Id == repoFolderGuid);
            if (repositoryFolder == null)
            {
                return new UnionKeKeyOrId();
            }
            UnionKeKeyOrId returnKeId = new UnionKeKeyOrId();
            // A folder without subfolders is searched directly. A folder with subfolders is
            // searched only one level down, and its own elements are then skipped.
            if (repositoryFolder.SubFolders.Count == 0)
            {
                foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingActionViewModelBase element in repositoryFolder.Elements)
                {
                    // The loop does not stop at a hit, so the last match wins: with 'Rib' in
                    // subfolder A and again in subfolder B, B's key is returned.
                    if (element.Name.Equals(keName))
                    {
                        returnKeId = element.KeyOrId;
                    }
                }
            }
            else
            {
                foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder.IKnittingActionFolderViewModel subfolder in repositoryFolder.SubFolders)
                {
                    foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingActionViewModelBase element in subfolder.Elements)
                    {
                        if (element.Name.Equals(keName))
                        {
                            returnKeId = element.KeyOrId;
                        }
                    }
                }
            }

            return returnKeId;
        }

        /// <summary>
        /// Prints element names using the same traversal as SearchKeInRepositoryFolder, so the
        /// listed names are exactly the ones a search could match.
        /// </summary>
        private void ListKesInRepositoryFolder(Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IRepositoryCollectionViewModel repoViewModel, Guid repoFolderGuid)
        {
            Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder.IKnittingActionFolderViewModel? repositoryFolder =
                repoViewModel.Folders.FirstOrDefault(
                    (e) => e.Id == repoFolderGuid);
            // If the folder is missing, nothing is printed, not even the heading.
            if (repositoryFolder == null)
            {
                return;
            }
            // The heading names fill elements whatever folder id is passed.
            Console.WriteLine("Possible Fill-Element-KEs:");
            if (repositoryFolder.SubFolders.Count == 0)
            {
                foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingActionViewModelBase element in repositoryFolder.Elements)
                {
                    Console.WriteLine(@"- " + element.Name);
                }
            }
            else
            {
                foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder.IKnittingActionFolderViewModel subfolder in repositoryFolder.SubFolders)
                {
                    foreach (Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IKnittingActionViewModelBase element in subfolder.Elements)
                    {
                        Console.WriteLine(@"- " + element.Name);
                    }
                }
            }
        }
    }
}
