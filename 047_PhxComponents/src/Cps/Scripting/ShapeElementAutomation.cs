/*
 * Lets a script edit one shape element's fill, border, spacing and row-height settings. The
 * constructor resolves the shape collection and the element from the shared Automation.DataPool by
 * their Guids. Each setter prints its call to the console when Automation.IsLog is set, then
 * writes its argument straight into the element's view model. The two element setters look up a
 * name in the repository folder identified by ConstantId.FillingElementFolderId. On a match they
 * store the entry's key-or-id and return true; otherwise they print the names that are available
 * and return false.
 */
namespace Cps.Scripting
{
    using System;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

    /// <summary>
    /// All members are explicit interface implementations, so a caller can reach them only through
    /// an IShapeElementAutomation or IAutomationBase reference.
    /// </summary>
    class ShapeElementAutomation : IShapeElementAutomation, IAutomationBase
    {
        /// <summary>
        /// Used only to reach the pattern project's repository collection when a fill or border
        /// element is looked up by name.
        /// </summary>
        readonly IShapeCollectionViewModel ShapeCollection;
        readonly IShapeElementDataViewModel ShapeElement;

        /// <summary>
        /// Both fields are filled with an as-cast, so an id whose pool object has another type
        /// leaves that field null.
        /// </summary>
        internal ShapeElementAutomation(Guid idShapeCollection, Guid idShapeElement)
        {
            this.ShapeCollection = Automation.DataPool[idShapeCollection] as IShapeCollectionViewModel;
            this.ShapeElement = Automation.DataPool[idShapeElement] as IShapeElementDataViewModel;
        }

        string IAutomationBase.Help()
        {
            // The help text is generated from IShapeElementAutomation, not from this class, so it
            // lists what scripts can call.
            return Automation.HelpByRefelection<IShapeElementAutomation>();
        }

        void IShapeElementAutomation.SetFillColor(ushort yarnColorNumber)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetFillColor( {yarnColorNumber} )");
            }
            // The yarn color number is wrapped as a Key16, so passing 5 stores new Key16(5) as the
            // fill color key.
            this.ShapeElement.ShapeElementFillOptionsViewModel.FillColorKey = new Key16(yarnColorNumber);
        }
        bool IShapeElementAutomation.SetFillElement(string fillElementName)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine("IShapeElementAutomation.SetFillElement( " + fillElementName + " )");
            }
            // This lookup only checks that the folder exists; SearchKeInRepositoryFolder repeats
            // the same lookup itself.
            var repo = ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders
                    .FirstOrDefault(e => e.Id == ConstantId.FillingElementFolderId);
            var repository = ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel;
            // A missing folder returns false without printing the list of names, unlike a name
            // that isn't found.
            if (repo == null) { return false; }

            var id = this.SearchKeInRepositoryFolder(repository, ConstantId.FillingElementFolderId, fillElementName);
            if (id.IsEmpty)
            {
                // The available names are printed so a script author can see which spellings would
                // have matched.
                this.ListKesInRepositoryFolder(repository, ConstantId.FillingElementFolderId);
                return false;
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.FillKnittingElement = id;
            return true;
        }
        void IShapeElementAutomation.SetBorderColor(ushort yarnColorNumber)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetBorderColor( {yarnColorNumber} )");
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderColorKey = new Key16(yarnColorNumber);
        }
        bool IShapeElementAutomation.SetBorderElement(string fillElementName)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine("IShapeElementAutomation.SetBorderElement( " + fillElementName + " )");
            }
            // Border elements are searched in the same filling-element folder as fill elements;
            // only the target property, BorderElement, differs.
            var repo = ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel.Folders
                    .FirstOrDefault(e => e.Id == ConstantId.FillingElementFolderId);
            var repository = ShapeCollection.PatternProjectDataViewModel.RepositoryCollectionViewModel;
            if (repo == null) { return false; }

            var id = this.SearchKeInRepositoryFolder(repository, ConstantId.FillingElementFolderId, fillElementName);
            if (id.IsEmpty)
            {
                this.ListKesInRepositoryFolder(repository, ConstantId.FillingElementFolderId);
                return false;
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderElement = id;
            return true;
        }

        void IShapeElementAutomation.SetBorderWidthLeft(short borderWidth)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetBorderWidthLeft( {borderWidth} )");
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderWidthLeft = borderWidth;
        }
        void IShapeElementAutomation.SetBorderWidthRight(short borderWidth)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetBorderWidthRight( {borderWidth} )");
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderWidthRight = borderWidth;
        }

        void IShapeElementAutomation.SetBorderWidthTop(short borderWidth)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetBorderWidthTop( {borderWidth} )");
            }
            // The top and bottom border values are stored in height properties, while left and
            // right go to width properties.
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderHeightTop = borderWidth;
        }
        void IShapeElementAutomation.SetBorderWidthBottom(short borderWidth)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetBorderWidthBottom( {borderWidth} )");
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.BorderHeightBottom = borderWidth;
        }

        void IShapeElementAutomation.StartRowHeightFactor(ushort factor)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.StartRowHeightFactor( {factor} )");
            }
            // The row-height factor and its offset are set on the element itself rather than on
            // its fill options.
            this.ShapeElement.StartRowHeightFactor = factor;
        }
        void IShapeElementAutomation.StartRowHeightFactorOffset(ushort offset)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.StartRowHeightFactorOffset( {offset} )");
            }
            this.ShapeElement.StartRowHeightFactorOffset = offset;
        }

        void IShapeElementAutomation.SetFillDistanceStitchesX(short distance)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetFillDistanceStitchesX( {distance} )");
            }
            // The X and Y stitch distances are passed through unchanged as signed 16-bit values.
            this.ShapeElement.ShapeElementFillOptionsViewModel.FillDistanceStitchesX = distance;
        }
        void IShapeElementAutomation.SetFillDistanceStitchesY(short distance)
        {
            if (Automation.IsLog)
            {
                Console.WriteLine($"IShapeElementAutomation.SetFillDistanceStitchesY( {distance} )");
            }
            this.ShapeElement.ShapeElementFillOptionsViewModel.FillDistanceStitchesY = distance;
        }

        /// <summary>
        /// Searches a single folder level. If the folder has any subfolders, only their elements
        /// are searched and the folder's own Elements are skipped. Sub-subfolders are never
        /// visited. The result is default when the folder is missing or no name matches; callers
        /// treat an IsEmpty result as no match.
        /// </summary>
        UnionKeKeyOrId SearchKeInRepositoryFolder(IRepositoryCollectionViewModel repoViewModel, Guid repoFolderGuid, string keName)
        {
            var repo = repoViewModel.Folders.FirstOrDefault(e => e.Id == repoFolderGuid);
            if (repo == null) { return default; }

            UnionKeKeyOrId id = default;
            // The folder's own elements are searched only when it has no subfolders at all.
            if (repo.SubFolders.Count == 0)
            {
                foreach (var action in repo.Elements)
                {
                    // String.Equals compares ordinally and case-sensitively, so "rib" does not
                    // match "Rib".
                    if (action.Name.Equals(keName))
                    {
                        // The loop does not stop at a match, so the last match wins. With "Rib" in
                        // both the first and the second subfolder, the id from the second is
                        // returned.
                        id = action.KeyOrId;
                    }
                }
            }
            else
            {
                foreach (var foldi in repo.SubFolders)
                {
                    foreach (var action in foldi.Elements)
                    {
                        if (action.Name.Equals(keName))
                        {
                            id = action.KeyOrId;
                        }
                    }

                }
            }

            return id;
        }
        
        /// <summary>
        /// Walks the same elements, in the same order, as SearchKeInRepositoryFolder, so each
        /// printed name is one the search could have matched.
        /// </summary>
        void ListKesInRepositoryFolder(IRepositoryCollectionViewModel repoViewModel, Guid repoFolderGuid)
        {
            var repo = repoViewModel.Folders.FirstOrDefault(e => e.Id == repoFolderGuid);
            if (repo == null) { return; }

            // The header names fill elements even when SetBorderElement calls this, since both
            // setters use the same folder.
            Console.WriteLine("Possible Fill-Element-KEs:");
            if (repo.SubFolders.Count == 0)
            {
                foreach (var action in repo.Elements)
                {
                    Console.WriteLine("- " + action.Name);
                }
            }
            else
            {
                foreach (var foldi in repo.SubFolders)
                {
                    foreach (var action in foldi.Elements)
                    {
                        Console.WriteLine("- " + action.Name);
                    }
                }
            }
        }
    }
}
