/*
 * Holds the slim recolor state of an order: references to its yarn carrier, color and track
 * tables, the usage of table keys, the rows kept by the state base, and a set of yarn areas keyed
 * by display id. The tables are either taken over from an earlier state passed to the constructor
 * or created fresh for the order, and the state's own used-information node is linked under the
 * base usage tree. Adding or removing a yarn area records a transaction task and then raises a
 * collection-changed event, and Process replays such tasks forwards or backwards for undo and
 * redo. The rows feed a color thumbnail and the collection of used color keys, and saving and
 * loading go through a versioned XML node that hands the row content to the base class.
 */
namespace Phx.Components.Data.PatternData.State
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Media.Imaging;
  using JetBrains.Annotations;
  using Phx.Components.Data;
  using Phx.Components.Data.PatternData.Contracts;
  using Phx.Components.Data.PatternData.Pattern;
  using Phx.Components.Data.PatternData.PatternProject;
  using Phx.Components.Data.PatternData.Tables;
  using Phx.Components.Data.PatternData.UsedFlags;
  using Phx.Components.Infrastructure;
  using Phx.Extensions;
  using Parallel = System.Threading.Tasks.Parallel;

  internal class RecolorSlimStateData : StateDataBase, IRecolorSlimStateData
  {
    [NotNull]
    private readonly OrderData order;

    [NotNull]
    private readonly TableRefYc tableYc;

    [NotNull]
    private readonly TableRefTechnicColor tableTechnicColor;

    [NotNull]
    private readonly TableRefPlatingYarnCarrier tablePlatingYarnCarrier;

    [NotNull]
    private readonly TableRefMultiSystemYarnCarrier tableMultiSystemYarnCarrier;

    [NotNull]
    private readonly TableRefYcTrack tableYcTrack;

    [NotNull]
    private readonly UsedInformation tableUsedInformation;

    /// <summary>
    /// Set by SetModified and cleared only by ResetModify; nothing else in this class changes it.
    /// </summary>
    private bool isModified;

    /// <summary>
    /// Starts as an empty array rather than null so RemoveEvidenceMessage can iterate it without a
    /// check; each entry pairs a state id with that state's messages.
    /// </summary>
    public (Guid stateId, IEvidenceMessageData[] evidenceMessages)[] EvidenceMessagesOfExpandedStates { get; set; }
      = Array.Empty<(Guid, IEvidenceMessageData[])>();

    /// <summary>
    /// Keyed by YarnAreaIdForDisplay, so at most one area per display id is held.
    /// </summary>
    private readonly Dictionary<uint, IYarnAreaData> yarnAreasData;

    private readonly WeakEvent yarnAreasDataCollectionChangedEvent = new();

    public RecolorSlimStateData([NotNull] OrderData order, [CanBeNull] RecolorSlimStateData stateToMoveTablesFrom)
    {
      this.order = order;
      // Created before the tables because the tables may register with this state; it is hooked
      // into the base usage tree at the end of the constructor.
      this.tableUsedInformation = new UsedInformation(this);
      this.colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
      // Passing an earlier state makes both states share the same table instances instead of
      // copying them, so later edits through either state reach the same tables.
      if (stateToMoveTablesFrom != null)
      {
        this.tableYc = stateToMoveTablesFrom.tableYc;
        this.tableTechnicColor = stateToMoveTablesFrom.tableTechnicColor;
        this.tablePlatingYarnCarrier = stateToMoveTablesFrom.tablePlatingYarnCarrier;
        this.tableMultiSystemYarnCarrier = stateToMoveTablesFrom.TableMultiSystemYarnCarrierRecolor;
        this.tableYcTrack = stateToMoveTablesFrom.tableYcTrack;
      }
      else
      {
        this.tableYc = new TableRefYc(this.order, this);
        this.tableTechnicColor = new TableRefTechnicColor(this.order, this);
        this.tablePlatingYarnCarrier = new TableRefPlatingYarnCarrier(this.order, this);
        this.tableMultiSystemYarnCarrier = new TableRefMultiSystemYarnCarrier(this.order, this);
        this.tableYcTrack = new TableRefYcTrack(this.order, this);
      }
      this.yarnAreasData = new Dictionary<uint, IYarnAreaData>();
      this.usedInformation.AddChild(this.tableUsedInformation);
    }

    IOrderData IRecolorSlimStateData.Order => this.order;

    [NotNull]
    internal OrderData Order => this.order;

    public override StateKind StateKind => StateKind.RecolorSlim;

    public override bool IsStateKw =>
      false /* this.PatternProject.ProjectKind == PatternProjectKind.ColorwayDisp: other version, no such member here */;

    public override void SetModified()
    {
      this.isModified = true;
    }

    public bool IsModified => this.isModified;

    public void ResetModify()
    {
      this.isModified = false;
    }

    public ITableRefYc TableYc => this.tableYc;
    public ITableRefTechnicColor TableTechnicColor => this.tableTechnicColor;
    ITableRefYc IRecolorSlimStateData.TableYcRecolor => this.tableYc;
    ITableRefTechnicColor IRecolorSlimStateData.TableTechnicColorRecolor => this.tableTechnicColor;

    public RecolorSlimStateInformation StateInformation { get; set; }

    public bool IsDesignRowMode { get; set; }

    public BitmapSource CreateYcColorThumbnail(Dimension<int> thumbnailDimension)
    {
      // Pixels are written as 32-bit BGRA words, which matches the little-endian packing of alpha,
      // red, green and blue into one int below.
      var bitmap = new WriteableBitmap(thumbnailDimension.Width, thumbnailDimension.Height,
        ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, System.Windows.Media.PixelFormats.Bgra32, null);

      var stepHeight = (double)this.NrOfRows / thumbnailDimension.Height;
      var stepWidth = (double)this.NrOfNeedles / thumbnailDimension.Width;

      var ycTable = this.PatternProject.TableColor;
      // With fewer than 50 color table entries no bitmap is drawn and a stop icon is returned
      // instead.
      if (ycTable.Count < 50)
      {
        return ImageLibrary.LoadBitmap("Resources/Images/Icons/stop.ico");
      }

      var yCRowData = this.rows;
      bitmap.Lock();
      var buffer = bitmap.BackBuffer;
      // Rows are visited from the last thumbnail line down to 0 while the buffer pointer only
      // moves forward, so the first bitmap line shows the highest sampled row.
      for (int rowno = thumbnailDimension.Height - 1; rowno >= 0; rowno--)
      {
        var yCRow = yCRowData[(int)(rowno * stepHeight)];
        // Only the front color key layer is sampled; rear keys do not affect the thumbnail.
        var nd = yCRow.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront);

        for (int pixelno = 0; pixelno < thumbnailDimension.Width; pixelno++)
        {
          var yarnColorKey = nd[(int)(pixelno * stepWidth)];
          int packedColor;

          // A key of 0 marks a needle without a color and gets the fixed fill color instead of a
          // table lookup.
          if (yarnColorKey.Key != 0)
          {
            var color = ycTable[yarnColorKey].ItemColor;
            packedColor = color.Alpha << 24;
            packedColor |= color.Red << 16;
            packedColor |= color.Green << 8;
            packedColor |= color.Blue;
          }
          else
          {
            // Fill color for unused needles
            var color = new DataColor("FF404040");
            packedColor = color.Alpha << 24;
            packedColor |= color.Red << 16;
            packedColor |= color.Green << 8;
            packedColor |= color.Blue;
          }

          unsafe
          {
            *(int*)buffer = packedColor;
          }

          // Advances by one Bgra32 pixel; the pointer is never reset between lines, so each line
          // continues directly after the previous one.
          buffer += 4;
        }
      }

      // Marks the whole bitmap as changed before unlocking so the new pixels are shown.
      bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, thumbnailDimension.Width, thumbnailDimension.Height));
      bitmap.Unlock();

      return bitmap;
    }

    [NotNull]
    internal TableRefYc TableYcRecolor => this.tableYc;
    [NotNull]
    internal TableRefTechnicColor TableTechnicColorRecolor => this.tableTechnicColor;
    ITableRefPlatingYarnCarrier IRecolorSlimStateData.TablePlatingYarnCarrierRecolor => this.tablePlatingYarnCarrier;
    [NotNull]
    internal TableRefPlatingYarnCarrier TablePlatingYarnCarrierRecolor => this.tablePlatingYarnCarrier;
    ITableRefMultiSystemYarnCarrier IRecolorSlimStateData.TableMultiSystemYarnCarrierRecolor => this.tableMultiSystemYarnCarrier;
    [NotNull]
    internal TableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrierRecolor => this.tableMultiSystemYarnCarrier;
    ITableRefYcTrack IRecolorSlimStateData.TableYcTrackRecolor => this.tableYcTrack;
    [NotNull]
    internal TableRefYcTrack TableYcTrackRecolor => this.tableYcTrack;

    /// <summary>
    /// Builds a new array instead of editing in place: entries of other states are kept as they
    /// are, and the entry for the message's state is kept with that message filtered out by
    /// reference. For example [m1, m2] becomes [m2], while an entry holding only m1 is dropped
    /// entirely.
    /// </summary>
    public void RemoveEvidenceMessage(IEvidenceMessageData evidenceMessageToRemove)
    {
      var evidenceMessagesOfExpandedStatesNew = new List<(Guid stateId, IEvidenceMessageData[] evidenceMessages)>();

      foreach (var (stateId, evidenceMessages) in this.EvidenceMessagesOfExpandedStates)
      {
        if (stateId != evidenceMessageToRemove.StateData.Id)
        {
          evidenceMessagesOfExpandedStatesNew.Add((stateId, evidenceMessages));
        }
        else if (evidenceMessages.Where(messageData => !ReferenceEquals(messageData, evidenceMessageToRemove)).Any())
        {
          evidenceMessagesOfExpandedStatesNew.Add((stateId, evidenceMessages.Where(messageData => !ReferenceEquals(messageData, evidenceMessageToRemove)).ToArray()));
        }
      }

      this.EvidenceMessagesOfExpandedStates = evidenceMessagesOfExpandedStatesNew.ToArray();
    }

    internal override PatternProjectData PatternProject => this.Order.PatternProject;

    public override Config.IConfigurationData FindConfigurationData()
    {
      // Returns null when the project has no pattern collection.
      return this.PatternProject.PatternCollection?.PatternConfiguration;
    }

    public override Machine.IMachineData FindMachineData()
    {
      return this.PatternProject.PatternCollection?.MachineData;
    }

    public override KnittingElements.IModuleCollection FindModulesDataPresenter()
    {
      return this.PatternProject.ModuleCollection;
    }

    public override KnittingElements.IColorArrangementCollection FindColorArrangementDataPresenter()
    {
      return this.PatternProject.ColorArrangementCollection;
    }

    public override KnittingElements.IModuleArrangementCollection FindModuleArrangementDataPresenter()
    {
      return this.PatternProject.ModuleArrangementCollection;
    }

    /// <summary>
    /// Appends to the rows already present rather than replacing them; every item must be a RowData
    /// or the cast throws InvalidCastException while the list is built, leaving the old rows in
    /// place.
    /// </summary>
    public void SetRows(IEnumerable<IRowData> allRows)
    {
      var temp = this.rows.ToList();
      temp.AddRange(allRows.Cast<RowData>());
      this.rows = temp;
    }

    /// <summary>
    /// A key of 0 stands for no reference, so only real keys are removed or added; for example
    /// changing from key 0 to key 5 only adds a reference for 5, and changing 5 to 0 only removes
    /// it.
    /// </summary>
    public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
    {
      if (oldKey.Key != 0)
      {
        this.tableUsedInformation.RemoveTableReference(targetTableKind, oldKey, source);
      }

      if (newKey.Key != 0)
      {
        this.tableUsedInformation.AddTableReference(targetTableKind, newKey, source);
      }
    }

    /// <summary>
    /// Only yarn area collection tasks are handled here; tasks whose property is of another type
    /// are ignored. Undo reverses the recorded change and any other process type applies it again.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      var property = dataTaskRef.Property;
      if (property is YarnAreasDataCollectionChangeType type)
      {
        switch (type)
        {
          case YarnAreasDataCollectionChangeType.Added:
            var addedTask = (IDataTaskRef<IYarnAreaData>)dataTaskRef;
            if (addedTask.NewValue != null)
            {
              // Undoing an addition removes the area by its display id, while redoing puts the
              // recorded area back.
              if (processType == ProcessType.Undo)
              {
                this.RemoveYarnArea(addedTask.NewValue.YarnAreaIdForDisplay);
              }
              else
              {
                this.AddYarnArea(addedTask.NewValue);
              }
            }

            break;

          case YarnAreasDataCollectionChangeType.Removed:
            var removedTask = (IDataTaskRef<IYarnAreaData>)dataTaskRef;
            if (removedTask.OldValue != null)
            {
              // Undoing a removal restores the old area object, while redoing removes it again by
              // display id.
              if (processType == ProcessType.Undo)
              {
                this.AddYarnArea(removedTask.OldValue);
              }
              else
              {
                this.RemoveYarnArea(removedTask.OldValue.YarnAreaIdForDisplay);
              }
            }

            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    public override IModifyEnqueue Presenter
    {
      get => null;
      set => throw new NotImplementedException();
    }

    public System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
    {
      // A version of -1 means the schema does not store this data, and null is returned without
      // touching the target node.
      var version = schema[StorageDataIdentifier.dataset264];
      if (version != -1)
      {
        targetNode.SetAttributeValue(XmlKind.v, version);

        // version 1
        if (version == 1)
        {
          // Assign rowIds
          int rowId = 0;
          // Rows are renumbered from 0 in list order before saving, so three rows get ids 0, 1 and
          // 2 regardless of their previous ids.
          this.Rows.ForEach(a => a.RowId = (uint)rowId++);

          // The base content is written as a child element, which Load reads back through its
          // matching case.
          targetNode.Add(base.Save(schema, new System.Xml.Linq.YElement(XmlKind.b)));
        }

        return targetNode;
      }

      return null;
    }

    public bool Load(System.Xml.Linq.YElement node)
    {
      // A node without a version attribute is reported as a fatal error and loading stops with
      // false.
      int version = node.VersionAttribute();
      if (version == -1)
      {
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      }

      if (version == 1)
      {
        foreach (var element in node.Elements())
        {
          switch (element.XmlKind)
          {
            case XmlKind.b:
              // A failure in the base content aborts loading at once with false.
              if (!base.Load(element))
              {
                return false;
              }

              break;
            case XmlKind.b1:
              // Loaded in Json restore State already (ColorrayIncRow table always saved)
              break;
            default:
              {
                // Unknown child elements are reported as non-fatal and skipped, so loading goes
                // on.
                FileReportWriter.AddError(
                  node.Name.LocalName,
                  element.Name.LocalName,
                  FileReport.ErrorType.InvalidValue,
                  false);
                break;
              }
          }
        }
      }
      else
      {
        // An unsupported version is reported but still returns true, leaving the state without
        // loaded content.
        FileReportWriter.AddError(node.Name.LocalName, XmlKind.VersionAttribute, FileReport.ErrorType.VersionUnsupported, false);
      }

      return true;
    }

    public void CreateStateData(int needleCount, int rowCount)
    {
      throw new NotImplementedException();
    }

    public void CreateEmptyStateData(int needleCount, int rowCount)
    {
      // Sets the needle width and starts an empty row list, dropping any rows held before.
      this.nrOfNeedles = needleCount;
      this.rows = new List<RowData>();
    }

    public void CopyContent(IStateDataBase targetState, bool withRows)
    {
      throw new NotImplementedException();
    }

    public IRowData GetRowByUid(uint key)
    {
      return null;
    }

    public void AddNeedles(int count)
    {
      throw new NotImplementedException();
    }

    public override IRowData AddRow()
    {
      throw new NotImplementedException();
    }

    public void InsertNeedles(int startneedle, int count, bool insertAfter, bool copyNeedleData, bool considerRacking = false)
    {
      throw new NotImplementedException();
    }

    public override IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData)
    {
      throw new NotImplementedException();
    }

    public override void InsertRows(int rowIndex, IRowData[] newRows, bool insertAbove)
    {
      throw new NotImplementedException();
    }

    public Dictionary<int, List<PhxSpan<int>>> InsertRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range)
    {
      throw new NotImplementedException();
    }

    public bool InsertRangeOnSelection(StateDirection direction)
    {
      throw new NotImplementedException();
    }

    public bool RemoveRange(StateDirection direction, Dictionary<int, List<PhxSpan<int>>> range)
    {
      throw new NotImplementedException();
    }

    public bool RemoveRangeOnSelection(StateDirection direction)
    {
      throw new NotImplementedException();
    }

    public void RemoveNeedles(int startneedle, int count, bool considerRacking = false)
    {
      throw new NotImplementedException();
    }

    public void RemoveNeedles(IEnumerable<IColumnData> deleteNeedles, bool considerRacking = false)
    {
      throw new NotImplementedException();
    }

    public void RemoveNeedles(IEnumerable<int> indexes, bool considerRacking = false)
    {
      throw new NotImplementedException();
    }

    public override void RemoveRows(int rowIndex, int count)
    {
      throw new NotImplementedException();
    }

    public override void RemoveRows(IEnumerable<IRowData> deleteRows)
    {
      throw new NotImplementedException();
    }

    public override void RemoveRows(IEnumerable<int> indexes)
    {
      throw new NotImplementedException();
    }

    public bool RemoveRow(IRowData rowData)
    {
      throw new NotImplementedException();
    }

    public override void SaveTemporary(IStorageSchema schema, string workingDirectory)
    {
      throw new NotImplementedException();
    }

    public override bool LoadTemporary(string workingDirectory)
    {
      throw new NotImplementedException();
    }

    public void CorrectDoubleRowUids()
    {
      throw new NotImplementedException();
    }

    public bool IsNextUniqueIdInvalid()
    {
      throw new NotImplementedException();
    }

    public void GroupRows(int startIndex, int endIndex)
    {
      throw new NotImplementedException();
    }

    [System.ComponentModel.Browsable(false)]
    [Obsolete("Not supported")]
    IMetaData IRecolorSlimStateData.MetaData => throw new NotImplementedException();

    Position<uint> IStateDataBase.GetPositionIdsAtIndex(int needleIndex, int rowIndex)
    {
      return Position<uint>.Empty;
    }

    [System.ComponentModel.Browsable(false)]
    protected override string TemporaryFileName => throw new NotImplementedException();

    public override void UpdateUsedInformation()
    {
      // One key set per table kind, indexed by the enum's integer value, so every TableKind value
      // used as an index must be below the number of enum values.
      var tableSize = Enum.GetValues(typeof(TableKind)).Length;
      var tableKeys = new HashSet<Key16>[tableSize];
      for (var i = 0; i < tableSize; i++)
      {
        tableKeys[i] = new HashSet<Key16>();
      }

      // Rows are scanned in parallel, so writes to the shared color set are taken under a lock; a
      // HashSet is not thread-safe.
      Parallel.ForEach(this.rows, row =>
      {
        foreach (var kind in row.UsedNeedleData)
        {
          switch (kind)
          {
            // Only the front and rear color key layers contribute, and only to the Color set; all
            // other sets stay empty.
            case NeedleDataKind.YcDefinitionColorKeyFront:
            case NeedleDataKind.YcDefinitionColorKeyRear:
              var nd = row.GetOrDefault<INeedleDataYcDefinitionColorKey>(kind);
              lock (tableKeys[(int)TableKind.Color])
              {
                foreach (var key in nd.Occurrences)
                {
                  // Zero keys mean no color and are skipped; repeated keys collapse in the set, so
                  // each key is passed on once.
                  if (key.Key != 0)
                  {
                    tableKeys[(int)TableKind.Color].Add(key);
                  }
                }
              }

              break;
          }
        }
      });

      // The collected sets are handed to the base usage information with this state as the source
      // of the references.
      this.usedInformation.AddTableReferences(tableKeys, this);
    }

    public event EventHandler<EventArgs<YarnAreasDataCollectionChangeType, IYarnAreaData>> YarnAreasDataCollectionChanged
    {
      add => this.yarnAreasDataCollectionChangedEvent.Add(value);
      remove => this.yarnAreasDataCollectionChangedEvent.Remove(value);
    }

    public IYarnAreaData CreateYarnArea(uint yarnAreaId, uint yarnAreaIdForEdit)
    {
      return new YarnAreaData(yarnAreaId, yarnAreaIdForEdit);
    }

    public void AddYarnArea(IYarnAreaData yarnAreaData)
    {
      // The transaction is recorded before the dictionary changes so it holds the area that was
      // added.
      this.AddTransactionTask(null, yarnAreaData, YarnAreasDataCollectionChangeType.Added);
      // An area with the same display id replaces the earlier one in the dictionary.
      this.yarnAreasData[yarnAreaData.YarnAreaIdForDisplay] = yarnAreaData;
      ((YarnAreaData)yarnAreaData).RecolorSlimStateData = this;
      // The event fires only after the dictionary and the back-reference are updated, so handlers
      // see the new area in place.
      this.FireYarnAreasDataCollectionChangedEvent(YarnAreasDataCollectionChangeType.Added, yarnAreaData);
    }

    public void RemoveYarnArea(uint yarnAreaId)
    {
      // An unknown id does nothing: no transaction is recorded and no event is raised.
      if (this.yarnAreasData.ContainsKey(yarnAreaId))
      {
        // The removed area is kept so both the transaction task and the event can carry it.
        var oldSump = this.yarnAreasData[yarnAreaId];
        this.AddTransactionTask(oldSump, null, YarnAreasDataCollectionChangeType.Removed);
        this.yarnAreasData.Remove(yarnAreaId);
        this.FireYarnAreasDataCollectionChangedEvent(YarnAreasDataCollectionChangeType.Removed, oldSump);
      }
    }

    public IYarnAreaData GetYarnAreaData(uint yarnAreaId)
    {
      // Returns null for an unknown id instead of throwing.
      if (!this.yarnAreasData.ContainsKey(yarnAreaId))
      {
        return null;
      }

      return this.yarnAreasData[yarnAreaId];
    }

    public IEnumerable<IYarnAreaData> GetYcYarnAreaData(Key16 key)
    {
      // The filter runs lazily, so it reflects the areas present when the result is enumerated,
      // and adding or removing areas during that enumeration throws InvalidOperationException.
      return this.yarnAreasData.Values.Where(a => a.YcOrMagazinKeys.Contains(key));
    }

    public IReadOnlyCollection<IYarnAreaData> GetAllYarnAreaData()
    {
      // Returns the dictionary's live value view, not a copy, so later additions and removals show
      // up in it.
      return this.yarnAreasData.Values;
    }

    private void FireYarnAreasDataCollectionChangedEvent(YarnAreasDataCollectionChangeType changeType, IYarnAreaData item)
    {
      this.yarnAreasDataCollectionChangedEvent.FireEvent(this, new EventArgs<YarnAreasDataCollectionChangeType, IYarnAreaData>(changeType, item));
    }
  }
}
