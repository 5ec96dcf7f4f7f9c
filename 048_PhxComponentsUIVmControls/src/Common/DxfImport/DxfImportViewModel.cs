/*
 * Coordinates a DXF import screen around a DxfImportToolViewModel that it creates and subscribes
 * to. Once a load succeeds, it builds a layer table and a shape-element table from the tool and
 * derives each drawing entity's visibility from the visible rows of both tables. Saving writes the
 * chosen shape-element blocks, their block references and the visible layers through a
 * WriteAutodesk job run by the model's StartWork. The job is kept in a field so the tool's save
 * outcome events can be matched to it by reference, and only that job raises
 * SaveForImportFinished. Row-removal requests are passed on to subscribers through weak-event
 * backed events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Services;
using Phx.Components.UI.VmControls.Common.DxfImport;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.DxfImport
{
  public class DxfImportViewModel : ViewModelBase
  {
    #region Fields

    /// <summary>
    /// Writer created by the latest SaveShapeElementsForImport call; the save handlers compare
    /// their event argument to it by reference to tell this import's save from any other save
    /// reported by the same tool. Each new save replaces it.
    /// </summary>
    private WriteAutodesk                           writeAutoDeskForImport;
    private readonly UiWeakEvent                    saveForImportFinishedWeakEvent         = new UiWeakEvent("SaveForImportFinished");
    private readonly UiWeakEvent                    removeLayerTableItemWeakEvent          = new UiWeakEvent("RemoveLayerTableItem");
    private readonly UiWeakEvent                    removeShapeElementTableItemWeakEvent   = new UiWeakEvent("RemoveShapeElementTableItem");

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Only the tool view model is created here; both table properties stay null until the tool
    /// reports a successful load. The three subscriptions made below are removed again in Cleanup.
    /// </summary>
    public DxfImportViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isStandalone, string workFileName)
    {
      this.PatternProjectDataViewModel  = patternProjectDataViewModel;
      this.IsStandalone                 = isStandalone;
      this.WorkFileName                 = workFileName;
      // The back-reference is what UpdateVisibilityOfAllEntities goes through when it calls
      // DxfImportToolViewModel.ImportViewModel, so that call lands on this same instance.
      this.DxfImportToolViewModel       = new DxfImportToolViewModel(this.WorkFileName)
      {
        ImportViewModel = this
      };

      this.DxfImportToolViewModel.LoadSuccessful  += this.DxfImportToolViewModelOnLoadSuccessful;
      this.DxfImportToolViewModel.SaveSuccessful  += this.DxfImportToolViewModelOnSaveSuccessful;
      this.DxfImportToolViewModel.SaveFailed      += this.DxfImportToolViewModelOnSaveFailed;
    }

    #endregion Constructors

    #region Custom Events

    /// <summary>
    /// The argument maps each layer row to the blocks and, per block, the entities tied to that
    /// row; raised only by FireRemoveLayerTableItemEvent.
    /// </summary>
    public event EventHandler<EventArgs<Dictionary<TableLayerItemViewModel,List<(Block Block,List<Entity> Entities)>>>> RemoveLayerTableItem
    {
      add
      {
        this.removeLayerTableItemWeakEvent.Add(value);
      }
      remove
      {
        this.removeLayerTableItemWeakEvent.Remove(value);
      }
    }

    /// <summary>
    /// Same shape as RemoveLayerTableItem but keyed by shape-element rows; raised only by
    /// FireRemoveShapeElementTableItemEvent.
    /// </summary>
    public event EventHandler<EventArgs<Dictionary<TableShapeElementItemViewModel,List<(Block Block,List<Entity> Entities)>>>> RemoveShapeElementTableItem
    {
      add
      {
        this.removeShapeElementTableItemWeakEvent.Add(value);
      }
      remove
      {
        this.removeShapeElementTableItemWeakEvent.Remove(value);
      }
    }

    /// <summary>
    /// Carries the finished writer and true for success or false for failure, and is raised only
    /// for the writer stored by the latest SaveShapeElementsForImport call.
    /// </summary>
    public event EventHandler<EventArgs<WriteAutodesk,bool>> SaveForImportFinished
    {
      add
      {
        this.saveForImportFinishedWeakEvent.Add(value);
      }
      remove
      {
        this.saveForImportFinishedWeakEvent.Remove(value);
      }
    }

    #endregion Custom Events

    #region Properties

    public bool                    IsStandalone                { get; }

    public string                  WorkFileName                { get; }

    /// <summary>
    /// False while the shape-element table is null (before a load) or empty; true as soon as any
    /// row is visible.
    /// </summary>
    public bool                    AreItemsVisible             => this.TableShapeElementViewModel?.ShapeElementItemCollection?.Any(m => m.Visible) ?? false;

    public DxfImportToolViewModel        DxfImportToolViewModel      { get; set; }

    public IPatternProjectDataViewModel  PatternProjectDataViewModel { get; }

    public TableLayerViewModel           TableLayerViewModel         { get; set; }

    public TableShapeElementViewModel    TableShapeElementViewModel  { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Vertex display is switched off as soon as any layer row is assigned TurnPoints or
    /// CurvePoints, e.g. one CurvePoints row gives ShowVertices false. The layer table is
    /// dereferenced directly, so this needs a completed load.
    /// </summary>
    public void CheckLayersAndUpdateVisibilityOfVertices()
    {
      bool countsAsDxf = this.TableLayerViewModel.LayerItemCollection.Any(m => m.AamaLayer == DxfAamaLayer.TurnPoints || m.AamaLayer == DxfAamaLayer.CurvePoints);
      this.DxfImportToolViewModel.DxfModel.ActiveViewport.ShowVertices = !countsAsDxf;
    }

    /// <summary>
    /// Handlers are detached first, then the tables (null-conditional because they exist only after
    /// a successful load), then the tool they were built from, and the base class last.
    /// </summary>
    public override void Cleanup()
    {
      this.DxfImportToolViewModel.LoadSuccessful  -= this.DxfImportToolViewModelOnLoadSuccessful;
      this.DxfImportToolViewModel.SaveSuccessful  -= this.DxfImportToolViewModelOnSaveSuccessful;
      this.DxfImportToolViewModel.SaveFailed      -= this.DxfImportToolViewModelOnSaveFailed;

      this.TableLayerViewModel?.Cleanup();
      this.TableShapeElementViewModel?.Cleanup();

      this.DxfImportToolViewModel.Cleanup();

      base.Cleanup();
    }

    /// <summary>
    /// Für Fehlersuche
    /// </summary>
    public void DumpShapeElements(string dumpfileName, IReadOnlyList<TableShapeElementItemViewModel> shapeElements, IReadOnlyList<TableLayerItemViewModel> layers, bool withBuiltInDump)
    {
      // The report lists the shape-element blocks with their entities grouped by AAMA layer, then
      // the block references, then the given layer rows, then the model's own layers, and
      // overwrites the file at the end. withBuiltInDump appends each entity's own Dump() text.
      List<string>                            lines                   = new();
      List<Block>                             shapeElementBlocks      = shapeElements.Select(m => m.ShapeElement).ToList();
      List<devDept.Eyeshot.Layer>             dumpLayers              = layers.Select(m => m.Layer).ToList();
      // Shape elements without a block reference are skipped here, so the reference list can be
      // shorter than the block list.
      List<BlockReferenceEx>                  shapeElementBlockRefs   = shapeElements.Where(m => m.ShapeElementBlockReference != null).Select(m => m.ShapeElementBlockReference).ToList();
      bool                                    dump                    = withBuiltInDump;

      lines.Add("== BLOCKS == ");
      for (int i = 0; i < shapeElementBlocks.Count; i++)
      {
        Block block = shapeElementBlocks[i];
        lines.Add($"{i,2}. BLOCK: {block.Name}  {block} ");

        // Only entities whose layer name matches one of the given layers are kept; each is keyed
        // by GetAamaLayer of the first layer with that name, and groups are emitted in
        // DxfAamaLayer order. Entities on any other layer do not appear.
        IEnumerable<IGrouping<DxfAamaLayer,Entity>> groups = block.Entities
                                                            .Where(_entity => dumpLayers.Select(_layer => _layer.Name).Contains(_entity.LayerName))
                                                            .GroupBy(entity => TableLayerViewModel.GetAamaLayer(dumpLayers.FirstOrDefault(layer => entity.LayerName == layer.Name)))
                                                            .OrderBy(e => e.Key);
        foreach (IGrouping<DxfAamaLayer,Entity> entityGrouping in groups)
        {
          DxfAamaLayer      aamaLayer = entityGrouping.Key;
          lines.Add($"\nLAYER: LayerName: {entityGrouping.FirstOrDefault()?.LayerName}  -  Dxf-Aama-Layer: {aamaLayer}");

          List<Entity>      entities = entityGrouping.ToList();
          foreach (Entity entity in entities)
          {
            // Cases are tried top to bottom, so the first matching type decides the line; types
            // with no case fall to the default, which prints the entity's ToString.
            switch (entity)
            {
              case CompositeCurve compositeCurve:
                {
                  // The number is taken from IndexOf, so an entity that occurs twice in the group
                  // is printed with the index of its first occurrence both times.
                  lines.Add($"{entities.IndexOf(entity),2}. CompositeCurve: Visible={compositeCurve.Visible,5}   StartPoint=[{compositeCurve.StartPoint,20}]   EndPoint=[{compositeCurve.EndPoint,20}]   IsClosed={compositeCurve.IsClosed}  BoxMin=[{compositeCurve.BoxMin,20}] BoxMax=[{compositeCurve.BoxMax,20}]   {(dump ? "Dump:" + compositeCurve.Dump() : string.Empty)}");
                  foreach (ICurve curve in compositeCurve.CurveList)
                  {
                    lines.Add($"     {compositeCurve.CurveList.IndexOf(curve),2}.Curve: StartPoint=[{curve.StartPoint,20}]   EndPoint=[{curve.EndPoint,20}]   IsClosed={curve.IsClosed} ");
                  }

                  break;
                }

              case Point point:
                {
                  lines.Add($"{entities.IndexOf(entity),2}. Point: Visible={point.Visible,5} Position=[{point.Position,20}]   StartPoint=[{point.StartPoint,20}]   EndPoint=[{point.EndPoint,20}]   {(dump ? "Dump:" + point.Dump() : string.Empty)}");
                  break;
                }

              case Line line:
                {
                  lines.Add($"{entities.IndexOf(entity),2}. Line: Visible={line.Visible,5} StartPoint=[{line.StartPoint,20}]   EndPoint=[{line.EndPoint,20}]   {(dump ? "Dump:" + line.Dump() : string.Empty)}");
                  break;
                }

              case LinearPath linearPath:
                {
                  lines.Add($"{entities.IndexOf(entity),2}. LinearPath: Visible={linearPath.Visible,5}  {(dump ? "Dump:" + entity.Dump() : string.Empty)}   {entity}");
                  break;
                }

              case Text text:
                {
                  lines.Add($"{entities.IndexOf(entity),2}. Text: Visible={text.Visible,5}  text=\"{text.TextString}\"   {entity}");
                  break;
                }

              default:
                {
                  lines.Add($"{entities.IndexOf(entity),2}.  Visible={entity.Visible,5} {entity}");
                  break;
                }
            }
          }
        }

        // Each block ends with a blank line and a separator line.
        lines.Add(string.Empty);
        lines.Add("==================================================");
      }

      lines.Add("== BLOCKREFERENCES == ");
      for (int i = 0; i < shapeElementBlockRefs.Count; i++)
      {
        BlockReferenceEx br = shapeElementBlockRefs[i];
        lines.Add($"{i,2}. BLOCKREFERENCE: {br.BlockName} Visible={br.Visible,5}  {(dump ? "Dump:" + br.Dump() : string.Empty)} ");
      }

      lines.Add("== LAYERS from TableLayerItemViewModel-List == ");
      for (int i = 0; i < dumpLayers.Count; i++)
      {
        devDept.Eyeshot.Layer layer = dumpLayers[i];
        lines.Add($"{i,2}. LAYER: {layer.Name} Visible={layer.Visible,5}  {layer} ");
      }

      lines.Add("== LAYERS from DxfModel == ");
      // Lists every layer of the model, including layers not present in the table rows, so the two
      // layer sections can be compared.
      foreach (devDept.Eyeshot.Layer layer in this.DxfImportToolViewModel.DxfModel.Layers)
      {
        int index = this.DxfImportToolViewModel.DxfModel.Layers.IndexOf(layer);
        lines.Add($"{index,2}. LAYER: {layer.Name} Visible={layer.Visible,5}  key={layer.GetKey()} ");
      }

      // WriteAllLines creates or overwrites the file; any IO exception goes to the caller.
      File.WriteAllLines(dumpfileName, lines);
    }

    /// <summary>
    /// Für Fehlersuche
    /// </summary>
    public void DumpTraceBoundaryLayer()
    {
      // Works on all rows, not just visible ones.
      List<TableShapeElementItemViewModel>    shapeElement            = this.TableShapeElementViewModel.ShapeElementItemCollection.ToList();
      IReadOnlyList<TableLayerItemViewModel>  layers                  = this.TableLayerViewModel.LayerItemCollection.ToList();
      List<Block>                             shapeElementBlocks      = shapeElement.Select(m => m.ShapeElement).ToList();
      // The first layer row assigned BoundaryLines is used; without one the method returns before
      // anything is collected.
      devDept.Eyeshot.Layer                   layerForHideVertices    = layers.FirstOrDefault(m => m.AamaLayer == DxfAamaLayer.BoundaryLines)?.Layer;
      if (layerForHideVertices == null)
        return;

      List<CompositeCurve>                    composites              = new();
      StringBuilder                           dump                    = new("==  Hide vertices == ");
      for (int i = 0; i < shapeElementBlocks.Count; i++)
      {
        Block block = shapeElementBlocks[i];
        dump.AppendLine($"{i,2}. BLOCK: {block.Name}  {block} ");
        // Entities are matched to that layer by name only.
        List<Entity> entities = block.Entities.Where(entity => layerForHideVertices.Name == entity.LayerName).ToList();
        foreach (Entity entity in entities)
        {
          switch (entity)
          {
            // Composite curves are collected and their sub-curves and vertices appended one per
            // line.
            case CompositeCurve compositeCurve:
              composites.Add(compositeCurve);
              dump.AppendLine($"{entities.IndexOf(entity),2}. CompositeCurve: Visible={compositeCurve.Visible,5}   StartPoint=[{compositeCurve.StartPoint,20}]   EndPoint=[{compositeCurve.EndPoint,20}]   IsClosed={compositeCurve.IsClosed}  BoxMin=[{compositeCurve.BoxMin,20}] BoxMax=[{compositeCurve.BoxMax,20}]");
              foreach (ICurve curve in compositeCurve.CurveList)
                dump.AppendLine($"     {compositeCurve.CurveList.IndexOf(curve),2}.Curve: StartPoint=[{curve.StartPoint,20}]   EndPoint=[{curve.EndPoint,20}]   IsClosed={curve.IsClosed} ");
              foreach (var vertex in compositeCurve.Vertices)
                dump.AppendLine($"     {compositeCurve.Vertices.IndexOf(vertex),2}. Vertex: {vertex} ");
              break;

            // Points, lines and text are passed over without output.
            case Point:
            case Line:
              break;

            case LinearPath linearPath:
              dump.AppendLine($"{entities.IndexOf(entity),2}. LinearPath: Visible={linearPath.Visible,5}   {entity}");
              foreach (var vertex in linearPath.Vertices)
                dump.AppendLine($"     {linearPath.Vertices.IndexOf(vertex),2}. Vertex: {vertex} ");
              break;

            case Text:
              break;

            default:
              break;
          }
        }
      }
    }

    /// <summary>
    /// Both Fire methods wrap the dictionary in EventArgs and raise the event with this instance as
    /// sender.
    /// </summary>
    public void FireRemoveLayerTableItemEvent(Dictionary<TableLayerItemViewModel,List<(Block Block,List<Entity> Entities)>> items)
    {
      EventArgs<Dictionary<TableLayerItemViewModel,List<(Block Block,List<Entity> Entities)>>> args = new(items);
      this.removeLayerTableItemWeakEvent.FireEvent(this, args);
    }

    public void FireRemoveShapeElementTableItemEvent(Dictionary<TableShapeElementItemViewModel,List<(Block Block,List<Entity> Entities)>> items)
    {
      EventArgs<Dictionary<TableShapeElementItemViewModel,List<(Block Block,List<Entity> Entities)>>> args = new(items);
      this.removeShapeElementTableItemWeakEvent.FireEvent(this, args);
    }

    /// <summary>
    /// Raises the change for Translation, forwards the language change to the tables if they
    /// already exist, and calls the base last.
    /// </summary>
    public override void OnLanguageChanged()
    {
      this.OnPropertyChanged(() => this.Translation);
      this.TableLayerViewModel?.OnLanguageChanged();
      this.TableShapeElementViewModel?.OnLanguageChanged();
      base.OnLanguageChanged();
    }

    /// <summary>
    /// Returns without doing anything while the model is busy: no job starts, the writer field
    /// keeps its old value and no SaveForImportFinished follows.
    /// </summary>
    public void SaveShapeElementsForImport(string fileName, IReadOnlyList<TableShapeElementItemViewModel> shapeElements)
    {
      if (this.DxfImportToolViewModel.DxfModel.IsBusy)
        return;

      // Blocks come from every given shape element, but only non-null block references are written
      // as entities, and only visible layer rows are written as layers.
      List<Block>               shapeElementBlocks    = shapeElements.Select(m => m.ShapeElement).ToList();
      LayerKeyedCollection      layersToChange        = [];
      layersToChange.AddRange(this.TableLayerViewModel.LayerItemCollection.Where(m => m.Visible).Select(m => m.Layer));

      List<BlockReferenceEx>    shapeElementBlockRefs = shapeElements.Where(m => m.ShapeElementBlockReference != null).Select(m => m.ShapeElementBlockReference).ToList();
      WriteAutodeskParams       writeParameters       = new(this.DxfImportToolViewModel.DxfModel.Document)
                                                        {
                                                          Blocks = new BlockKeyedCollection(shapeElementBlocks),
                                                          Entities = shapeElementBlockRefs.Cast<Entity>().ToList(),
                                                          Layers = layersToChange,
                                                          Version = autodeskVersionType.R2013  // Muss R2013 sein, damit es keine Toleranz-Objekte schreibt!
                                                        };
      if (Environment.UserName == "jdoe" || Environment.UserName == "mmuster")
      {
        StringBuilder     sb                    = new();
        sb.AppendLine($"fileName={fileName}");
        PhxMessageBox.Show(sb.ToString(), "SaveShapeElementsForImport()", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
      }

      // The field is set before StartWork so that the save handlers can match the finished job to
      // it by reference.
      this.writeAutoDeskForImport   = new WriteAutodesk(writeParameters, fileName);
      this.DxfImportToolViewModel.DxfModel.StartWork(this.writeAutoDeskForImport);
    }

    /// <summary>
    /// Every entity in the given blocks whose layer name matches one of the given layers gets
    /// Visible = show, except Text, which is always hidden even when show is true. Entities on
    /// other layers keep their current state. Invalidate asks the model to redraw.
    /// </summary>
    public void SetVisiblityOfLayersOfShapeElements(bool show, IReadOnlyList<TableShapeElementItemViewModel> shapeElements, IReadOnlyList<TableLayerItemViewModel> layers)
    {
      List<Block>           shapeElementBlocks  = shapeElements.Select(m => m.ShapeElement).ToList();
      LayerKeyedCollection  layersToChange      = [];
      layersToChange.AddRange(layers.Select(m => m.Layer));

      foreach (Block shapeElementBlock in shapeElementBlocks)
      {
        List<Entity> entities = shapeElementBlock.Entities.Where(_entity => layersToChange.Select(_layer => _layer.Name).Contains(_entity.LayerName)).ToList();
        foreach (Entity entity in entities)
        {
          switch (entity)
          {
            case Text:
              entity.Visible = false;
              break;

            default:
              entity.Visible = show;
              break;
          }
        }
      }

      this.DxfImportToolViewModel.DxfModel.Invalidate();
    }

    /// <summary>
    /// Partitions both tables into visible and invisible rows with Except. For shape elements A
    /// visible and B hidden, and layers L1 visible and L2 hidden, the three passes give: A on L1
    /// shown, A on L2 hidden, and B on both layers hidden. Text stays hidden in every case.
    /// </summary>
    public void UpdateVisibilityOfAllEntities()
    {
      var visibleShapeElements = this.TableShapeElementViewModel.VisibleShapeElements;
      var visibleLayers = this.TableLayerViewModel.VisibleLayers;

      var invisibleShapeElements = new ReadOnlyCollection<TableShapeElementItemViewModel>(this.TableShapeElementViewModel.ShapeElementItemCollection.Except(visibleShapeElements).ToList());
      var invisibleLayers = new ReadOnlyCollection<TableLayerItemViewModel>(this.TableLayerViewModel.LayerItemCollection.Except(visibleLayers).ToList());

      // ImportViewModel was set to this instance in the constructor, so these calls run on the
      // same object.
      this.DxfImportToolViewModel.ImportViewModel.SetVisiblityOfLayersOfShapeElements(true, visibleShapeElements, visibleLayers);
      // Order matters only between passes that hit the same entities; these three cover disjoint
      // element and layer pairs, so each entity is set once.
      this.DxfImportToolViewModel.ImportViewModel.SetVisiblityOfLayersOfShapeElements(false, visibleShapeElements, invisibleLayers);
      this.DxfImportToolViewModel.ImportViewModel.SetVisiblityOfLayersOfShapeElements(false, invisibleShapeElements, this.TableLayerViewModel.LayerItemCollection);
      // Vertex display is recomputed last from the current layer assignments.
      this.DxfImportToolViewModel.ImportViewModel.CheckLayersAndUpdateVisibilityOfVertices();
    }

    private void DxfImportToolViewModelOnLoadSuccessful(object sender,EventArgs e)
    {
      // The tables are built only after a successful load, because they read the loaded drawing.
      // Until then both are null. CheckLayersAndUpdateVisibilityOfVertices and
      // UpdateVisibilityOfAllEntities dereference them directly.
      this.TableLayerViewModel = new TableLayerViewModel(this.DxfImportToolViewModel);
      // Property change is raised after each assignment so bindings pick up the new table.
      this.OnPropertyChanged(() => this.TableLayerViewModel);

      this.TableShapeElementViewModel = new TableShapeElementViewModel(this.DxfImportToolViewModel);
      this.OnPropertyChanged(() => this.TableShapeElementViewModel);

      // Applies the initial visibility once both tables exist.
      this.UpdateVisibilityOfAllEntities();
    }

    /// <summary>
    /// For the import writer, the finished event is raised with false before the modal two-line
    /// message is shown. Any other failed write shows only the file-write message and raises no
    /// event.
    /// </summary>
    private void DxfImportToolViewModelOnSaveFailed(object sender,EventArgs<WriteAutodesk> e)
    {
      if (ReferenceEquals(this.writeAutoDeskForImport, e.Argument))
      {
        this.saveForImportFinishedWeakEvent.FireEvent(this, new EventArgs<WriteAutodesk,bool>(e.Argument,false));

        StringBuilder     sb = new();
        sb.AppendLine(this.Translation["DxfImport_MessageBox_ImportFailed"].ToString());
        sb.AppendLine(this.Translation["DxfImport_MessageBox_FileWriteFailed"].ToString());
        PhxMessageBox.Show(sb.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
      }
      else
      {
        PhxMessageBox.Show(this.Translation["DxfImport_MessageBox_FileWriteFailed"].ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
      }
    }

    /// <summary>
    /// Only the import writer raises SaveForImportFinished with true; successes of other writes are
    /// ignored here.
    /// </summary>
    private void DxfImportToolViewModelOnSaveSuccessful(object sender,EventArgs<WriteAutodesk> e)
    {
      if (ReferenceEquals(this.writeAutoDeskForImport, e.Argument))
        this.saveForImportFinishedWeakEvent.FireEvent(this, new EventArgs<WriteAutodesk,bool>(e.Argument,true));
    }

    #endregion Methods
  }
}
