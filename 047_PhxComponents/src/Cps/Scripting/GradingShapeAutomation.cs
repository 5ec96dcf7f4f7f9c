/*
 * Exposes one grading shape collection to scripts: naming, saving, stitch densities, measurements,
 * fabric piece colors and starts, marking images, and child automation objects for knitting ranges
 * and shape elements. The collection is not held directly; each member looks it up again in
 * Automation.DataPool under the Guid given at construction. Table rows are found by display name
 * with FirstOrDefault, so when names repeat the first row wins. On a miss, most members print the
 * valid names to the console and return false or null. Child automations are registered in the
 * same pool under a fresh Guid and also receive this object's id.
 */
using Phx;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Type;

namespace Cps.Scripting
{
  class GradingShapeAutomation : IGradingShapeAutomation
  {
    /// <summary>
    /// Key into Automation.DataPool rather than a reference, so each call acts on whatever the pool
    /// holds for this id at that moment.
    /// </summary>
    private readonly Guid id;

    internal GradingShapeAutomation(Guid id)
    {
      this.id = id;
    }

    string IAutomationBase.Help() => Automation.HelpByRefelection<IGradingShapeAutomation>();

    /// <summary>
    /// Evaluated on every access; the as-cast yields null when the pool entry is not an
    /// IShapeCollectionViewModel, which Name, Description, Save and SaveAs check for.
    /// </summary>
    private IShapeCollectionViewModel ShapeCollectionViewModel => Automation.DataPool[this.id] as IShapeCollectionViewModel;

    string IGradingShapeAutomation.Name {
      // The getter yields null and the setter does nothing when the collection cannot be resolved;
      // Description below follows the same pattern.
      get => this.ShapeCollectionViewModel?.MetaDataViewModel.Name;
      set {
        if (this.ShapeCollectionViewModel != null)
          this.ShapeCollectionViewModel.MetaDataViewModel.Name = value;
      }
    }

    string IGradingShapeAutomation.Description {
      get => this.ShapeCollectionViewModel?.MetaDataViewModel.Description;
      set {
        if (this.ShapeCollectionViewModel != null)
          this.ShapeCollectionViewModel.MetaDataViewModel.Description = value;
      }
    }

		bool IGradingShapeAutomation.Save()
		{
			if (Automation.IsLog)
				Console.WriteLine("IGradingShapeAutomation.Save()");
			if (this.ShapeCollectionViewModel != null)
			{
				// A storage schema is taken from the container and LoadLatestSchema is called on
				// it before it is handed to SaveFile; SaveAs repeats this sequence.
				IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				storageSchema.LoadLatestSchema();
				// Writes back to the path stored in the collection's metadata; the result of
				// SaveFile is passed through to the script.
				return this.ShapeCollectionViewModel.ShapeCollection.SaveFile(this.ShapeCollectionViewModel.ShapeCollection.MetaData.FilePath, storageSchema); ;
			}
			return false;
		}

		/// <summary>
		/// Same sequence as Save, but the target path comes from the caller; false only when the
		/// collection cannot be resolved.
		/// </summary>
		public bool SaveAs(string filename)
		{
			if (Automation.IsLog)
				Console.WriteLine("IGradingShapeAutomation.SaveAs( " + filename + " )");
			if (this.ShapeCollectionViewModel != null)
			{
				IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
				storageSchema.LoadLatestSchema();
				return this.ShapeCollectionViewModel.ShapeCollection.SaveFile(filename, storageSchema);
			}
			return false;
		}

    bool IGradingShapeAutomation.SetStitchDensity(string stitchDensityName, double stitches, double rows)
    {
      if (Automation.IsLog)
        Console.WriteLine($"IGradingShapeAutomation.SetStitchDensity( {stitchDensityName}, {stitches},{rows} )");
      // Rows are matched on Description; the null-conditional access makes a missing collection
      // return false just like an unknown name.
      ITableItemStitchDensityViewModel itm = this.ShapeCollectionViewModel?.GradingDataViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(a => a.Description == stitchDensityName);
      if (itm != null)
      {
        // The stitches argument is stored as Needles; both values are written before true is
        // returned.
        itm.Needles = stitches;
        itm.Rows = rows;
        return true;
      }
      return false;
    }

    bool IGradingShapeAutomation.SetMeasurementValue(string measurementName, string sizeName, double cmValue)
    {
      if (Automation.IsLog)
        Console.WriteLine($"IGradingShapeAutomation.SetMeasurementValue( {measurementName}, {sizeName},{cmValue} )");
      // Two-step lookup: first the measurement row by Description, then within that row the
      // size-specific entry whose size view model carries the requested name.
      ITableMeasurementViewModel table = this.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel;
      ITableItemMeasurementViewModel item = table.Items.FirstOrDefault(itm => itm.Description == measurementName);
      if (item == null)
      {
        Console.WriteLine($"Wrong measurement name '{measurementName}'");
        Console.WriteLine("Possible measurement names:");
        foreach (ITableItemMeasurementViewModel itm in table.Items)
          Console.WriteLine("- " + itm.Description);
        return false;
      }
      ISizeSpecificMeasurementOrFormulaViewModel component = item.SizeSpecificMeasurementOrFormulaCollection.FirstOrDefault(itm => itm.ShapeSizeDataViewModel.Name == sizeName);
      if (component == null)
      {
        Console.WriteLine("Wrong size name '" + sizeName + "'");
        Console.WriteLine("Possible Size names:");
        foreach (ISizeSpecificMeasurementOrFormulaViewModel itm in item.SizeSpecificMeasurementOrFormulaCollection)
          Console.WriteLine("- " + itm.ShapeSizeDataViewModel.Name);
        return false;
      }
      // The row and size view model are handed to MeasurementBusiness.SetLengthInCm, so the value
      // is given in centimetres rather than written into the entry directly.
      DependencyInjectionFactory.GetInstance<IShapingGrading>().MeasurementBusiness.SetLengthInCm(item, component.ShapeSizeDataViewModel, cmValue);
      return true;
    }

		bool IGradingShapeAutomation.SetPatternColor(string fabricPieceName, ushort patternColor)
		{
			if (Automation.IsLog)
				Console.WriteLine($"IGradingShapeAutomation.SetPatternColor( {fabricPieceName}, {patternColor} )");
			// Fabric pieces are matched on Name, not Description.
			ITableItemFabricPieceViewModel fabricPieceViewModel = ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Name == fabricPieceName);
			if (fabricPieceViewModel == null)
			{
				Console.WriteLine("Wrong size name '" + fabricPieceName + "'");
				Console.WriteLine("Possible Size names:");
				foreach (ITableItemFabricPieceViewModel itm in ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
					Console.WriteLine($"- {itm}");
				return false;
			}
			// PatternColorKey and ItemColor are both derived from the same Key16, so the stored
			// key and the displayed color come from one value.
			Key16 key = new Key16(patternColor);
			fabricPieceViewModel.PatternColorKey = key;
			fabricPieceViewModel.ItemColor = key.ToColor();
			return true;
		}

    bool IGradingShapeAutomation.ChangeStart(string fabricPieceName, string startKeName)
    {
      if (Automation.IsLog)
        Console.WriteLine($"IGradingShapeAutomation.ChangeStart( {fabricPieceName}, {startKeName} )");
      ITableItemFabricPieceViewModel itm1 = this.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Name == fabricPieceName);
      if (itm1 == null)
      {
        Console.WriteLine("Wrong size name '" + fabricPieceName + "'");
        Console.WriteLine("Possible Size names:");
        foreach (ITableItemFabricPieceViewModel itm2 in this.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
          Console.WriteLine($"- {itm2}");
        return false;
      }
      IPatternProjectDataViewModel parentViewModel = itm1.ShapeCollectionViewModel.PatternProjectDataViewModel;
      // Start knitting elements are searched only under the repository folder whose Id is
      // ConstantId.StartVisibleRootFolderId; if that folder is absent the method returns false
      // without printing anything.
      IKnittingActionFolderViewModel actionFolderViewModel = parentViewModel.RepositoryCollectionViewModel.Folders.FirstOrDefault(e => e.Id == ConstantId.StartVisibleRootFolderId);
      if (actionFolderViewModel == null)
        return false;
      bool startKeFound = false;
      UnionKeKeyOrId keyOrId = new UnionKeKeyOrId();
      // Only the elements of the root's direct subfolders are examined. The loop never breaks, so
      // if several elements share the name, the key of the last one visited is used.
      foreach (IKnittingActionFolderViewModel actionFolderViewModel1 in actionFolderViewModel.SubFolders)
      {
        foreach (IKnittingActionViewModelBase elementViewModel in actionFolderViewModel1.Elements)
        {
          if (elementViewModel.Name.Equals(startKeName))
          {
            startKeFound = true;
            keyOrId = elementViewModel.KeyOrId;
          }
        }
      }
      if (!startKeFound)
      {
        Console.WriteLine("Possible Start-KEs:");
        foreach (IKnittingActionFolderViewModel actionFolderViewModel2 in actionFolderViewModel.SubFolders)
        {
          foreach (IKnittingActionViewModelBase elementViewModel in actionFolderViewModel2.Elements)
            Console.WriteLine("- " + elementViewModel.Name);
        }
        return false;
      }
      // The chosen key is set on the object returned by PhxClone, and that object goes through
      // FindAndSetLargeStartKnittingElement and then MinimizeStartBeforeAssign against the module
      // collection.
      IStartData phxClone = itm1.StartDataRefViewModel.StartData.PhxClone();
      phxClone.StartElementKeyOrId = keyOrId;
      IMinimizeKnittingElement instance = DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>();
      instance.FindAndSetLargeStartKnittingElement(parentViewModel, phxClone);
      instance.MinimizeStartBeforeAssign(phxClone, parentViewModel.ModuleCollectionViewModel.ModuleCollection);
      // Afterwards only StartElementKeyOrId and UseStartRepeatAndEndArea are copied onto the
      // fabric piece's start data reference.
      itm1.StartDataRefViewModel.StartElementKeyOrId = phxClone.StartElementKeyOrId;
      itm1.StartDataRefViewModel.StartData.UseStartRepeatAndEndArea = phxClone.UseStartRepeatAndEndArea;
      // UpdateFabricPieceStartData runs last, after both values have been assigned.
      DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceStartData(itm1);
      return true;
    }

    bool IGradingShapeAutomation.SetImageForMarking(
      string markingName,
      string fabricPieceName,
      string imageFilename,
      int userColorsCount,
      bool useOwnColorPalette)
    {
      if (Automation.IsLog)
        Console.WriteLine($"IGradingShapeAutomation.SetImageForMarking( {markingName}, {fabricPieceName}, {imageFilename}, {userColorsCount}, {useOwnColorPalette} )");
      ITableItemFabricPieceViewModel itm = this.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Name == fabricPieceName);
      if (itm == null)
        return false;
      // Stays null unless useOwnColorPalette is set. In that case the project's color table is
      // passed to the image import, and the template for that table is loaded first.
      ITableRefColor refColor = (ITableRefColor) null;
      if (useOwnColorPalette)
      {
        refColor = itm.ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.DataTable;
        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadSpezificTemplate(itm.ParentViewModel.PatternProjectDataViewModel.PatternProjectData.TableColor);
      }
      ITableItemShapeMarkViewModel itm1 = (ITableItemShapeMarkViewModel) null;
      // Single shapes are scanned in order, and the first one whose mark table has a mark with
      // DataItem.Name equal to markingName supplies the mark.
      foreach (ISingleShapeDataViewModel dataViewModel in itm.GetSingleShapeViewModels())
      {
        itm1 = dataViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(a => a.DataItem.Name == markingName);
        if (itm1 != null)
          break;
      }
      if (itm1 == null)
        return false;
      // The file check comes only after the piece and mark have been found; each failure returns
      // false without a console message.
      if (!System.IO.File.Exists(imageFilename))
        return false;
      // Every pixel is read to count distinct colors. If the Bitmap constructor rejects the file
      // with an ArgumentException, the method returns false.
      System.Collections.Generic.HashSet<Color> colorSet = new System.Collections.Generic.HashSet<Color>();
      try
      {
        Bitmap bitmap = new Bitmap(imageFilename);
        for (int x = 0; x < bitmap.Width; ++x)
        {
          for (int y = 0; y < bitmap.Height; ++y)
            colorSet.Add(bitmap.GetPixel(x, y));
        }
      }
      catch (System.ArgumentException)
      {
        return false;
      }
      // The palette is capped at 32 colors, and 0 from the caller means use as many as the image
      // has. Examples: 5 distinct colors with userColorsCount 0 gives 5; with 3 it gives 3; 100
      // distinct colors with 50 gives 32.
      int paletteLimit = Math.Min(colorSet.Count, 32);
      int colorCount = userColorsCount == 0 ? paletteLimit : Math.Min(userColorsCount, paletteLimit);
      // The mark is switched to pattern element content before the import runs.
      itm1.MarkContentKind = MarkContentKind.PatternElement;
      // The import reduces the picture to colorCount colors using standard reduction.
      IPatternElementData element = DependencyInjectionFactory.GetInstance<IImageImport>().GetAutoCreatePatternElementFromFile(imageFilename, colorCount, Phx.Components.Business.Type.ReductionTechnique.StandardReduction, false, refColor);
      IPatternElementData del;
      // The imported element is localized against the project's pattern element collection, and
      // the mark is then pointed at the key of the element returned through del, not at the
      // imported element itself.
      DependencyInjectionFactory.GetInstance<Phx.Components.Business.Localizing.ILocalizer>().LocalizePatternElement(element, this.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection, out del, true);
      itm1.PatternElement = (UnionKeyOrId) del.Key;
      return true;
    }

    /// <summary>
    /// Matches the knitting range on Description; returns null and lists the available ranges when
    /// none matches.
    /// </summary>
    IShapeKnittingRangeAutomation IGradingShapeAutomation.GetKnittingRange(
      string knittingRangeName)
    {
      if (Automation.IsLog)
        Console.WriteLine("IGradingShapeAutomation.GetKnittingRange( " + knittingRangeName + " )");
      ITableItemKnittingRangeViewModel itm = this.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.FirstOrDefault(itm => itm.Description == knittingRangeName);
      if (itm == null)
      {
        Console.WriteLine("Knitting range '" + knittingRangeName + "' not found!");
        Console.WriteLine("Possible knitting range items:");
        foreach (ITableItemKnittingRangeViewModel itm1 in this.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items)
          Console.WriteLine("- '" + itm1.Description + "'");
        return (IShapeKnittingRangeAutomation) null;
      }
      // Each call registers the row under a new Guid, so asking twice for the same range adds two
      // pool entries and returns two separate automation objects.
      Guid id = Guid.NewGuid();
      Automation.DataPool[id] = (object) itm;
      return (IShapeKnittingRangeAutomation) new ShapeKnittingRangeAutomation(this.id, id);
    }

    IShapeElementAutomation IGradingShapeAutomation.GetShapeElement(
      string fabricPieceName,
      string shapeElementName)
    {
      if (Automation.IsLog)
        Console.WriteLine($"IGradingShapeAutomation.GetShapeElement( {fabricPieceName}, {shapeElementName} )");
      ITableItemFabricPieceViewModel itm1 = this.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.FirstOrDefault(itm => itm.Name == fabricPieceName);
      if (itm1 == null)
      {
        Console.WriteLine("Fabric piece '" + fabricPieceName + "' not found!");
        Console.WriteLine("Possible fabric piece items:");
        foreach (ITableItemFabricPieceViewModel itm2 in this.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items)
          Console.WriteLine("- '" + itm2.Name + "'");
        return (IShapeElementAutomation) null;
      }
      // More than one size only triggers a console warning; the lookup still proceeds.
      int sizeCount = this.ShapeCollectionViewModel.ShapeSizeCollection.Count<IShapeSizeDataViewModel>();
      if (sizeCount > 1)
        Console.WriteLine($"The GradingShape contains {sizeCount} sizes. Not all API-Functions support this");
      IShapeElementDataViewModel itm3 = null;
      // Single shapes are searched in order, and an automation object is returned for the first
      // element whose Name matches.
      foreach (ISingleShapeDataViewModel dataViewModel in itm1.GetSingleShapeViewModels())
      {
        itm3 = dataViewModel.ShapeElementCollection.FirstOrDefault(e => e.Name == shapeElementName && true /* e.ShapeElementType != ShapeElement.None: other version, no such member here */);
        if (itm3 != null)
        {
          Guid id = Guid.NewGuid();
          Automation.DataPool[id] = (object) itm3;
          return (IShapeElementAutomation) new ShapeElementAutomation(this.id, id);
        }
      }
      // Reached only when no single shape produced a match; the names and types of all elements of
      // the piece are then listed.
      if (itm3 == null)
      {
        Console.WriteLine($"Shape element '{shapeElementName}' in piece '{fabricPieceName}' not found!");
        Console.WriteLine("Possible shape elements:");
        foreach (ISingleShapeDataViewModel dataViewModel in itm1.GetSingleShapeViewModels())
        {
          foreach (IShapeElementDataViewModel elementDataViewModel in dataViewModel.ShapeElementCollection.Where<IShapeElementDataViewModel>((Func<IShapeElementDataViewModel, bool>) (e => true /* e.ShapeElementType != ShapeElement.None: other version, no such member here */)))
            Console.WriteLine($"- '{elementDataViewModel.Name}' - Type:{elementDataViewModel.ShapeElementType}");
        }
      }
      return (IShapeElementAutomation) null;
    }
  }
}
