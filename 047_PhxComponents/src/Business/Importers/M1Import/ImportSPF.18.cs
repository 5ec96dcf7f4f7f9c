/*
 * Imports the machine configuration element of an XML pattern file into the pattern collection's
 * machine data, and holds helpers used during the import. ReadMachineConfiguration first collects
 * every child element into local variables. It then writes them to the machine in a fixed order,
 * starting with Read, and turns any exception into an error result. The other helpers look up
 * Sintral print table entries by normalized text, collect repository items recursively, report
 * unparsed XML elements to debug output, and drop automatically set control data after a knitting
 * element insert. A row analysis groups the current module's rows by visual row number; it and the
 * insert helpers work on the shared currentModuleData and currentRow fields.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;

using Phx.Components.Technic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ITableRefSintralPrint;
using Phx.Components.Business.Localizing;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;


namespace Phx.Components.Business.Importers.M1Import
{
  public partial class ImportSPF : IImportSPF
  {
    /// <summary>
    /// Returns MachineTypeIsNotSupported only when the machine id is unreadable or rejected,
    /// Success after all attributes are written, and UnspecifiedError for any exception. Because
    /// writes to the machine happen one after another, a late exception can leave the machine
    /// partly updated.
    /// </summary>
    private ImportResultKind ReadMachineConfiguration(XElement node)
    {
      // Only the stollmcid element can set this to false. If that element is absent, mcId stays 0
      // and the import continues to machine.Read.
      bool canBeInterpreted = true;
      bool isTandemK3 = false;

      ushort mcId = 0;
      byte gaugeId = 0;
      double couplingWidth = 0;
      SetupType setuptype = SetupType.Setup2;
      int NeedleHeadGaugeID = 0;
      bool lifterSelMode = false;
      bool SplitCamSystemsActive = false;
      bool FeedWheelActive = false;
      // The three 64-slot arrays are filled from comma-separated lists starting at index 0, and
      // slots that are not listed stay 0. A list with more than 64 entries throws an index
      // exception, which the catch below turns into UnspecifiedError.
      int[] systemFunctions = new int[64];
      PresserFootTypeId[] presserFotTypes = new PresserFootTypeId[64];
      CamModification[] camModificationTypes = new CamModification[64];
      // The default of 1 survives only if clampposition is missing. A failed TryParse writes 0
      // into the variable.
      var clampConfigId = 1;
      var yarnCarrierType = IntarsiaYarnCarrierDriveType.NoIntarsiaYarnCarrierDrive;
      var feedWheelType = FeedWheelType.None;
      var feedWheelSide = FeedWheelSide.None;
      IMachineData machine = patternCollection.MachineData;
      try
      {
        ushort readu16val = 0;
        foreach (XElement xNode in node.Elements())
        {
          // Element names are lowercased, so their spelling case in the XML does not matter.
          string sNme = xNode.Name.ToString().ToLowerInvariant();
          switch (sNme)
          {
            case "stollmcid":
              if (ushort.TryParse(xNode.Value, out readu16val))
              {
                // The parsed value goes through CheckAndConvertMcId, and its boolean result
                // decides whether the machine type is supported.
                canBeInterpreted = CheckAndConvertMcId(readu16val, out mcId);
              }
              else
              {
                canBeInterpreted = false;
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;
            case "gaugeid":
              // On a failed parse TryParse leaves gaugeId at 0, and the import goes on with that
              // gauge.
              if (byte.TryParse(xNode.Value, out gaugeId)) { }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;
            case "couplingwidth":
              if (double.TryParse(xNode.Value, out couplingWidth))
              {
                // Any positive coupling width enables tandem mode; the width itself is truncated
                // to an int when it is written below.
                if (couplingWidth > 0)
                {
                  isTandemK3 = true;
                }
              }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;
            case "setuptype":
              // The element's value is ignored and the setup type stays Setup2 whatever the file
              // holds.
              setuptype = SetupType.Setup2;
              DebugShowParseErr(xNode, "Obsolete");
              break;
            case "needleheadgaugeid":
              if (int.TryParse(xNode.Value, out NeedleHeadGaugeID)) { }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;
            case "compactive":
              if (ushort.TryParse(xNode.Value, out readu16val))
              {
                // Only exactly 1 enables the comb; 0 and every other number disable it.
                lifterSelMode = (readu16val == 1 ? true : false);
              }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;

            case "systemfunctions":
              // Empty entries still take up an index, so "2,,128" sets slot 0 to 2 and slot 2 to
              // 128 and leaves slot 1 at 0. A non-numeric entry makes Convert.ToInt32 throw, which
              // aborts the import with UnspecifiedError.
              var presFntStrLst = xNode.Value.Split(',');
              for (int i = 0; i < presFntStrLst.Length; i++)
                if (!string.IsNullOrEmpty(presFntStrLst[i])) systemFunctions[i] = Convert.ToInt32(presFntStrLst[i]);
              break;
            case "cammodification":
              // The same slot layout is used as for systemfunctions, so slot k here belongs to the
              // same system, bed and direction as slot k there.
              var savedCamModifications = xNode.Value.Split(',');
              for (int i = 0; i < savedCamModifications.Length; i++)
                if (!string.IsNullOrEmpty(savedCamModifications[i]))
                  camModificationTypes[i] = (CamModification)Convert.ToInt32(savedCamModifications[i]);
              break;


            case "mountedpresserfoottypes":
              // Slots alternate front and rear per system, matching the savePos * 2 and savePos *
              // 2 + 1 reads further down.
              var presserFootStrLst = xNode.Value.Split(',');
              for (int i = 0; i < presserFootStrLst.Length; i++)
                if (!string.IsNullOrEmpty(presserFootStrLst[i])) presserFotTypes[i] = (PresserFootTypeId)Convert.ToInt32(presserFootStrLst[i]);
              break;

            case "plushingactive":
              ushort readu16;
              if (ushort.TryParse(xNode.Value, out readu16))
              {
                SplitCamSystemsActive = (readu16 == 1 ? true : false);
              }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;

            case "yarncarriertype":
              // Unlike the TryParse cases, invalid text here throws and ends the whole import with
              // UnspecifiedError. The number is cast to the enum without a range check.
              yarnCarrierType = (IntarsiaYarnCarrierDriveType)Convert.ToInt32(xNode.Value);
              break;

            case "clampposition":
              if (int.TryParse(xNode.Value, out clampConfigId)) { }
              else
              {
                DebugShowParseErr(xNode, "InvalidValue");
              }
              break;
            case "feedwheeltype":
              feedWheelType = (FeedWheelType)Convert.ToInt32(xNode.Value);
              break;
            case "feedwheelside":
              feedWheelSide = (FeedWheelSide)Convert.ToInt32(xNode.Value);
              break;
            case "clampactive":       // not used at the moment
              break;
            default:
              // Unknown elements are only reported and never make the import fail.
              DebugShowParseErr(xNode, "Ignored");
              break;
          }
        }

        // This is the only early return before the machine is modified.
        if (!canBeInterpreted)
        {
          return ImportResultKind.MachineTypeIsNotSupported;
        }

        // Read runs first, so any value it puts into the attributes assigned below is replaced by
        // the values taken from the file.
        machine.Read(mcId, gaugeId, NeedleHeadGaugeID);
        machine.Attrib.Gauges.GaugeId = gaugeId;           //M1Plus      
        machine.Attrib.Gauges.NeedleHookGaugeId = NeedleHeadGaugeID;    //M1Plus
        machine.Attrib.Setup.Type = setuptype;
        machine.Attrib.Tandem.IsEnabled = isTandemK3;
        machine.Attrib.Tandem.CouplingWidth = (int)couplingWidth;
        machine.Attrib.Comb.IsEnabled = lifterSelMode;

        // The feed wheel types are reset before the optional SetFeedWheel call, so the side is
        // applied only together with a type other than None.
        machine.Attrib.FeedWheel.InitFeedWheelTypes();
        if (feedWheelType != FeedWheelType.None)
        {
          machine.Attrib.FeedWheel.SetFeedWheel(feedWheelType, feedWheelSide);
        }
        machine.Attrib.Clamp.UsedConfigId = clampConfigId;
        machine.Attrib.Plush.IsEnabled = SplitCamSystemsActive;
        machine.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = yarnCarrierType;



        // The drive type read from the file is kept only if the machine, as set up by Read, offers
        // an Intarsia1 or Intarsia2 carrier; otherwise it is forced to no drive.
        if (machine.Attrib.SupportedYc.PossibleYcTypes.Any(tmpYc => tmpYc.YcType == YcType.Intarsia1 || tmpYc.YcType == YcType.Intarsia2) == false)
        {
          machine.Attrib.SupportedYc.IntarsiaYarnCarrierDriveType = IntarsiaYarnCarrierDriveType.NoIntarsiaYarnCarrierDrive;
        }


        // Each pair (i, i+1) ends up with the union of both values' bits, except that DividedCam
        // stays with whichever slot had it. Both values are taken before the updates. Example: x =
        // 2|131072 and y = 128 give x = 2|128|131072 and y = 2|128. With 64 slots, i runs 0, 2, …,
        // 62.
        for (int i = 0; i < systemFunctions.Count() - 1; i += 2)
        {
          int tmpX = systemFunctions[i];
          int tmpY = systemFunctions[i + 1];

          systemFunctions[i] |= (tmpX & ~131072 /*DividedCam*/);
          systemFunctions[i] |= (tmpY & ~131072 /*DividedCam*/);
          systemFunctions[i + 1] |= (tmpX & ~131072 /*DividedCam*/);
          systemFunctions[i + 1] |= (tmpY & ~131072 /*DividedCam*/);


        }
        machine.Attrib.CamModification.InitCamModifications();
        int savePos = 0;
        // The order of the loops fixes the layout of the slot arrays: system first, then needle
        // bed, then the two directions, with savePos advancing once per combination. Both enum
        // loops include their upper bound.
        for (IControlDataEnums.KnittingSystem knittingSystem = IControlDataEnums.KnittingSystem.S1; (int)knittingSystem <= machine.Attrib.System.SysCount; ++knittingSystem)
        {
          for (IControlDataEnums.NeedleBed needleBed = IControlDataEnums.NeedleBed.Front; (int)needleBed <= machine.Attrib.NeedleBed.Count; ++needleBed)
          {
            foreach (CarriageDirection carriageDirection in new CarriageDirection[2] { CarriageDirection.LeftToRight, CarriageDirection.RightToLeft })
            {
              List<SysFunction> tmpCamFunctionList = new List<SysFunction>();
              // Each set bit adds one cam function, with the bit values named in the inline
              // comments.
              if ((systemFunctions[savePos] & 2 /*Tuck*/) == 2)
                tmpCamFunctionList.Add(SysFunction.Tuck);
              if ((systemFunctions[savePos] & 8 /*GiveToBackNeedleBed*/) == 8)
              {
                // Bit 8 only counts on Front or AuxFront beds, and bit 4 below only on Rear or
                // AuxRear beds. On the other beds these bits are dropped.
                if (needleBed == IControlDataEnums.NeedleBed.Front || needleBed == IControlDataEnums.NeedleBed.AuxFront)
                  tmpCamFunctionList.Add(SysFunction.GiveToBackNeedleBed);
              }
              if ((systemFunctions[savePos] & 4 /*GiveToFrontNeedleBed*/) == 4)
              {
                if (needleBed == IControlDataEnums.NeedleBed.Rear || needleBed == IControlDataEnums.NeedleBed.AuxRear)
                  tmpCamFunctionList.Add(SysFunction.GiveToFrontNeedleBed);
              }
              if ((systemFunctions[savePos] & 16 /*GiveToAdditionalFrontNeedleBed*/) == 16)
                tmpCamFunctionList.Add(SysFunction.GiveToAdditionalFrontNeedleBed);
              if ((systemFunctions[savePos] & 32 /*GiveToAdditionalBackNeedleBed*/) == 32)
                tmpCamFunctionList.Add(SysFunction.GiveToAdditionalBackNeedleBed);
              if ((systemFunctions[savePos] & 128 /*Stitch*/) == 128)
                tmpCamFunctionList.Add(SysFunction.Stitch);
              if ((systemFunctions[savePos] & 8192 /*GiveSplitt*/) == 8192)
                tmpCamFunctionList.Add(SysFunction.GiveSplitt);
              if ((systemFunctions[savePos] & 16384 /*LoopSinking*/) == 16384)
                tmpCamFunctionList.Add(SysFunction.LoopSinking);
              if ((systemFunctions[savePos] & 65536 /*NonLoopSunkenTuck*/) == 65536)
                tmpCamFunctionList.Add(SysFunction.NonLoopSunkenTuck);
              if ((systemFunctions[savePos] & 64 /*ShortStich*/) == 64)
                tmpCamFunctionList.Add(SysFunction.ShortStich);
              if ((systemFunctions[savePos] & 32768 /*ShortTuck*/) == 32768)
                tmpCamFunctionList.Add(SysFunction.ShortTuck);
              if ((systemFunctions[savePos] & 131072 /*DividedCam*/) == 131072)
                tmpCamFunctionList.Add(SysFunction.DividedCam);
              if ((systemFunctions[savePos] & 262144 /*InlayThreadSlaving*/) == 262144)
                tmpCamFunctionList.Add(SysFunction.InlayThreadSlaving);
              // Every cam function is removed first, so the list set next replaces whatever the
              // system, bed and direction held before instead of merging with it.
              foreach (SysFunction sysFunctionsEnum in Enum.GetValues(typeof(SysFunction)))
                machine.Attrib.CamFunction.RemoveCamFunction(knittingSystem, needleBed, carriageDirection, sysFunctionsEnum);
              machine.Attrib.CamFunction.SetCamFunction(knittingSystem, needleBed, carriageDirection, tmpCamFunctionList);
              List<SysFunction> res = machine.Attrib.CamFunction.PossibleCamFunctions(knittingSystem, needleBed, carriageDirection).ToList();

              // The cam modification uses the same slot index as the system functions of this
              // system, bed and direction.
              machine.Attrib.CamModification.SetCamModification(knittingSystem, needleBed, carriageDirection, camModificationTypes[savePos]);


              savePos++;

            }
          }
        }

        // Both GiveSplitt flags are read before either list changes, so the beds exchange the
        // function. If only the front had it, only the rear has it afterwards, and the reverse
        // also holds. If both or neither had it, that stays the same.
        for (IControlDataEnums.KnittingSystem knittingSystem = IControlDataEnums.KnittingSystem.S1; (int)knittingSystem <= machine.Attrib.System.SysCount; ++knittingSystem)
        {
          foreach (CarriageDirection carriageDirection in new CarriageDirection[2] { CarriageDirection.LeftToRight, CarriageDirection.RightToLeft })
          {
            List<SysFunction> frontAvailableCamFunctions = machine.Attrib.CamFunction.PossibleCamFunctions(knittingSystem, IControlDataEnums.NeedleBed.Front, carriageDirection).ToList();
            List<SysFunction> backAvailableCamFunctions = machine.Attrib.CamFunction.PossibleCamFunctions(knittingSystem, IControlDataEnums.NeedleBed.Rear, carriageDirection).ToList();
            var frontCanDivide = frontAvailableCamFunctions.Contains(SysFunction.GiveSplitt);
            var splittHinten = backAvailableCamFunctions.Contains(SysFunction.GiveSplitt);
            if (frontCanDivide == true)
            {
              if (backAvailableCamFunctions.Contains(SysFunction.GiveSplitt) == false)
                backAvailableCamFunctions.Add(SysFunction.GiveSplitt);
            }
            else
            {
              backAvailableCamFunctions.Remove(SysFunction.GiveSplitt);
            }
            if (splittHinten == true)
            {
              if (frontAvailableCamFunctions.Contains(SysFunction.GiveSplitt) == false)
                frontAvailableCamFunctions.Add(SysFunction.GiveSplitt);

            }
            else
            {
              frontAvailableCamFunctions.Remove(SysFunction.GiveSplitt);
            }

            // The stored GiveSplitt is removed before each set, so the adjusted lists decide it
            // for the rear and the front bed.
            machine.Attrib.CamFunction.RemoveCamFunction(knittingSystem, IControlDataEnums.NeedleBed.Rear, carriageDirection, SysFunction.GiveSplitt);
            machine.Attrib.CamFunction.SetCamFunction(knittingSystem, IControlDataEnums.NeedleBed.Rear, carriageDirection, backAvailableCamFunctions);

            machine.Attrib.CamFunction.RemoveCamFunction(knittingSystem, IControlDataEnums.NeedleBed.Front, carriageDirection, SysFunction.GiveSplitt);
            machine.Attrib.CamFunction.SetCamFunction(knittingSystem, IControlDataEnums.NeedleBed.Front, carriageDirection, frontAvailableCamFunctions);
          }
        }

        savePos = 0;
        // Each system takes two presser foot slots: the even one is front and the odd one is rear.
        // For example, system index 2 reads slots 4 and 5.
        for (; savePos < machine.Attrib.System.SysCount; ++savePos)
        {
          machine.Attrib.PresserFoot.MountedTypesFront[savePos] = presserFotTypes[savePos * 2];
          machine.Attrib.PresserFoot.MountedTypesRear[savePos] = presserFotTypes[savePos * 2 + 1];

        }

        // The yarn carrier table is built only when it is empty, so a table that already holds
        // entries is left untouched.
        if (machine.Attrib.BaseData.TableYc.Count == 0)
        {
          DependencyInjectionFactory.GetInstance<ITemplateManager>().CreateItemsOfYcTable(machine.Attrib.BaseData.TableYc, false);
          var ycManager = DependencyInjectionFactory.GetInstance<IMachineDataDependencies>();
          // The presets and the machine-dependent update run only when the dependency factory
          // returns an IMachineDataDependencies instance.
          if (ycManager != null)
          {
            YarnCarrierDescription.SetTechnicYarnPresets(YarnCarrierDescription.GetMachineDefinedYarnCarrierDescriptions(machine, false /* other version: patternCollection.PatternProject.ProjectKind == PatternProjectKind.T50 */), machine.Attrib.BaseData.TableYc);
            ycManager.UpdateYcTableMachineDependentDataForOwnMachine(machine);
          }
        }

        return ImportResultKind.Success;
      }
      catch (Exception x)
      {
        // The exception text is traced only when the trace switch is on; the caller just sees
        // UnspecifiedError.
        if (traceSwitch.Enabled == true)
          Trace.TraceError(x.ToString());
        return ImportResultKind.UnspecifiedError;
      }
    }

    /// <summary>
    /// Returns the first entry whose normalized instruction, normalized command and execution
    /// definition all match, or null when the table is null or nothing matches.
    /// </summary>
    internal static ITableItemRefSintralPrint FindSintralPrintTableEntry(ITableRefSintralPrint tableSintralPrint, string instruction, string command, SintralExecutionDefinitionType execDef)
    {
      if (tableSintralPrint != null)
      {
        // The instruction keeps only characters from U+0020 to U+0080 and is trimmed. The command
        // also drops the space, because its range starts at U+0021. For example, " X\tY " becomes
        // "XY", and the command "A B" becomes "AB".
        string instructionShort = Regex.Replace(instruction, @"[^\u0020-\u0080]", string.Empty).Trim();
        string commandShort = Regex.Replace(command, @"[^\u0021-\u0080]", string.Empty);

        foreach (ITableItemRefSintralPrint tableItemRefSintralPrint in tableSintralPrint)
        {
          // Table entries are normalized the same way, so the comparison ignores the same
          // characters on both sides.
          string instructionOfEntry = Regex.Replace(tableItemRefSintralPrint.Instruction, @"[^\u0020-\u0080]", string.Empty).Trim();
          string commandOfEntry = Regex.Replace(tableItemRefSintralPrint.Command, @"[^\u0021-\u0080]", string.Empty);

          if ((instructionOfEntry == instructionShort) &&
              (commandOfEntry == commandShort) &&
              (tableItemRefSintralPrint.ExecutionDefinition == execDef))
          {
            return tableItemRefSintralPrint;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Walks the tree depth first and appends each item before the contents of its subdirectories,
    /// so a directory always comes before its children in the list.
    /// </summary>
    private void FindAllItems(IRepositoryDirectory directory, ref List<IRepositoryItemBase> items)
    {
      foreach (var item in directory.Items)
      {
        items.Add(item);
        if (item is IRepositoryDirectory)
          FindAllItems((IRepositoryDirectory)item, ref items);
      }
    }

    /// <summary>
    /// Inserts 20 technic rows into the current module and then inserts the Stitch region of a
    /// localized repository module at position (6, 4) in technic mode.
    /// </summary>
    private void Tst()
    {
      for (int i = 0; i < 20; i++)
      {
        // The visual row number 1 + i / 2 puts the rows in pairs: rows 0 and 1 get 1, rows 2 and 3
        // get 2, up to 10.
        InsertTechnicRow(currentModuleData, i, 20, new SymbolId[] { (SymbolId)1563, (SymbolId)1 }, (SymbolId)(ushort)61, null, 1 + (i / 2), true);
      }

      IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();

      NeedleDataKind flags = (NeedleDataKind)0;
      flags |= NeedleDataKind.Element | (NeedleDataKind)(32 | 1024 | 2048);
      flags |= NeedleDataKind.NeedleAction1 | NeedleDataKind.NeedleAction2;
      // Element is set and then cleared, so the mask passed to InsertTo carries the numeric bits
      // and both needle action kinds, and never Element.
      flags &= ~NeedleDataKind.Element;
      flags |= (NeedleDataKind)(2 | 4);

      IModuleCollection moduleCollection = currentStateData.FindModulesDataPresenter();
      Guid guid = new Guid("3d77b1cc-153c-11d4-801d-00a0c9ed0767");
      var repItem = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(guid) as IRepositoryModule;
      if (repItem != null)
      {
        IModuleData ke = repItem.ModuleData.PhxClone();
        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, moduleCollection, out var tmpDummy);
        // The localizer's output collection supplies the Stitch region that serves as the insert
        // source.
        IRegionizedModuleData stitchreg = tmpDummy.GetRegionizedModule(ModuleRegionKind.Stitch);

        var mod = moduleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey).Module;

        IKEIStruct instr = DependencyInjectionFactory.GetInstance<IKEIStruct>();
        instr.DestStateData = currentModuleData.StateData;
        instr.KEStateData = stitchreg.StateData;
        insert.IsTechnicMode = true;

        var keInfoPresenter = instr.DestStateData.FindModulesDataPresenter();

        IKEIPositions kEIPos = DependencyInjectionFactory.GetInstance<IKEIPositions>();
        kEIPos.XYFrom = new Position<int>(1, 0);
        kEIPos.XYTo = new Position<int>(-1, -1);
        // The span covers the source's needle count minus one, starting from the XYFrom set just
        // above.
        kEIPos.SpanLength = instr.KEStateData.NrOfNeedles - 1;
        instr.KEIPosInsert = new List<IKEIPositions>();
        instr.KEIPosInsert.Add(kEIPos);
        instr.DefKEIPosInsert = new List<IKEIPositions>();
        Position<int> pos;
        pos = new Position<int>(6, 4);
        instr.XYTo = pos;
        insert.InsertTo(instr, 1, flags, false, EdgingType.Exact);

        instr.SetAllActivePos(NeedleTransparency.Transparent);         // to equalize the balance

      }
    }

    private void DebugShowParseErr(XElement xNode, string sErrDesc = "-")
    {
      XElement xNodeWk = xNode;
      string sPath = xNodeWk.Name.ToString();
      xNodeWk = xNodeWk.Parent;
      // Builds the path from the root down, for example "root --> machine --> gaugeid".
      while (xNodeWk != null)
      {
        sPath = xNodeWk.Name + " --> " + sPath;
        xNodeWk = xNodeWk.Parent;
      }
      Boolean isDebug = false;
      if (sErrDesc.ToLowerInvariant() == "obsolete")
        isDebug = true;
      if (sPath.ToLowerInvariant().Contains("--> __debug_"))
        isDebug = true;
      if (sPath.ToLowerInvariant().Contains("--> __todo_"))
        isDebug = true;
      if (sPath.ToLowerInvariant().Contains("__obsolete_"))
        isDebug = true;
      if (sPath.ToLowerInvariant().Contains("--> namemultilanguage"))
        isDebug = true;

      // Output goes through Debug.Print, so it appears only in builds with DEBUG defined.
      if (isDebug == false)
      {
        System.Diagnostics.Debug.Print("Element: " + sPath);
        System.Diagnostics.Debug.Print(xNode.ToString());
      }
    }


    /// <summary>
    /// For every control data kind, removes the automatically set entries from the insert's target
    /// row XYTo.Y down to the last row of the current module.
    /// </summary>
    void KeInsertPostProcess4Ke(IKEIStruct instruct)
    {
      // to be sure, that transparent module alerts are not shown; sometimes after a ke-insert the group alerts of transparent module groups are generated
      var enums = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
      foreach (ControlDataKind type in enums)
      {
        if (false /* other version: type == ControlDataKind.GuideGroup */)
          continue;
        // Rows above the insert position are not touched.
        for (int j = instruct.XYTo.Y; j < currentModuleData.StateData.Rows.Count(); j++)
        {
          var row = currentModuleData.StateData.GetRowByIndex(j);
          var data = row.GetOrDefault(type);
          if (data.IsAuto == true)
            row.Remove(type);

        }
      }
    }



    /// <summary>
    /// Exchanges the two referenced values through a temporary.
    /// </summary>
    private static void Swap<T>(ref T a, ref T b)
    {
      var temp = a;
      a = b;
      b = temp;
    }


    /// <summary>
    /// Fills one dictionary entry per visual row with row counts and the first and last row ids by
    /// kind. Rows are read in order, and a new entry is started whenever the visual row number
    /// changes from the previous row. A number that comes back after a gap replaces its earlier
    /// entry. The shared currentRow field is left at the last row.
    /// </summary>
    private void AnalyseKeVisualRows4ProcessSymbolIds(Dictionary<int, AnalysedVisualRowData> anaysedVisualRowDataDictionary)
    {
      int idx = 0;
      INeedleDataSymbolId symboles = null;
      int lastVisualRowNumber = -1;
      int lastNeedleAllocationSearchVisualRowNumber = -1;
      int lastNeedlePos = 0;
      for (int i = 0; i < currentModuleData.StateData.Rows.Count(); i++)
      {
        currentRow = currentModuleData.StateData.GetRowByIndex(i);
        symboles = currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.Element);
        if (lastVisualRowNumber != currentRow.VisualRowNumber)
        {
          idx++;
          lastVisualRowNumber = currentRow.VisualRowNumber;
          anaysedVisualRowDataDictionary[lastVisualRowNumber] = new AnalysedVisualRowData();
          // A new visual row whose first row starts with symbol 1563 is counted on the open needle
          // allocation search group, if any. This check runs before the same row can open a new
          // group.
          if (symboles[0] == (SymbolId)1563 &&                                                                             // kn 120 (first row of visual row)
              lastNeedleAllocationSearchVisualRowNumber >= 0)
          {
            anaysedVisualRowDataDictionary[lastNeedleAllocationSearchVisualRowNumber].countVisualRowsInNeedleAllocationSearchRowGroup++;
          }
        }
        anaysedVisualRowDataDictionary[lastVisualRowNumber].countRows++;
        anaysedVisualRowDataDictionary[lastVisualRowNumber].lastRowId = currentRow.RowId;
        // A first row id of 0 means unset, so the first row of the visual row with a non-zero id
        // is recorded.
        if (anaysedVisualRowDataDictionary[lastVisualRowNumber].firstRowId == 0)
        {
          anaysedVisualRowDataDictionary[lastVisualRowNumber].firstRowId = currentRow.RowId;
        }
        if (currentRow.IsDesignRow)
        {
          anaysedVisualRowDataDictionary[lastVisualRowNumber].countDesignRows++;
        }
        if (currentRow.IsTechnicalRow)
        {
          anaysedVisualRowDataDictionary[lastVisualRowNumber].countTechnicalRows++;
          anaysedVisualRowDataDictionary[lastVisualRowNumber].lastTechnicalRowId = currentRow.RowId;
          if (anaysedVisualRowDataDictionary[lastVisualRowNumber].firstTechnicalRowId == 0)
          {
            anaysedVisualRowDataDictionary[lastVisualRowNumber].firstTechnicalRowId = currentRow.RowId;
          }
        }
        // more detailed analyses for technical rows
        if (symboles[0] == (SymbolId)2520)     // Kn L
        {
          // The position of symbol 2521 in a row that starts with 2520 becomes the upper bound for
          // the transparency checks on later 1563 rows.
          lastNeedlePos = symboles.IndexOf((SymbolId)2521);              // Kn R
        }
        if (symboles[0] == (SymbolId)1563)     // Kn
        {
          // Knitting, transfer and transparent are checked in this order and exclusively, so a
          // knit row is never also counted as transfer or transparent.
          if (currentRow.IsKnitRow == true)
          {
            anaysedVisualRowDataDictionary[lastVisualRowNumber].countKnittingRows++;
            anaysedVisualRowDataDictionary[lastVisualRowNumber].lastKnittingRowId = currentRow.RowId;
            if (anaysedVisualRowDataDictionary[lastVisualRowNumber].firstKnittingRowId == 0)
            {
              anaysedVisualRowDataDictionary[lastVisualRowNumber].firstKnittingRowId = currentRow.RowId;
            }
          }
          else if (currentRow.IsTransferRow == true)
          {
            anaysedVisualRowDataDictionary[lastVisualRowNumber].countTransferRows++;
          }
          // hier kommen konstruktionszeilen die nur lichtschranke,spulen leertritt und/oder automatisch gesetzte alarme enthalten. 
          else if (IsTransparentRow(currentRow, 1, lastNeedlePos - 1))
          {
            anaysedVisualRowDataDictionary[lastVisualRowNumber].countTranparentRows++;
          }
        }
        // A row starting with 2531 opens a group, later 1563 rows keep it open, and any other
        // first symbol closes it. Example: visual row 5 opens the group with count 0, then visual
        // rows 6 and 7 starting with 1563 raise it to 2.
        if (symboles[0] == (SymbolId)2531)     // Kn Spaceholder tech 1
        {
          lastNeedleAllocationSearchVisualRowNumber = lastVisualRowNumber;
          anaysedVisualRowDataDictionary[lastNeedleAllocationSearchVisualRowNumber].countVisualRowsInNeedleAllocationSearchRowGroup = 0; // the first visual row of a row group is counted during allocation search but has no symbol id spaceholder
        }
        else if (symboles[0] != (SymbolId)1563)                               // Kn
        {
          lastNeedleAllocationSearchVisualRowNumber = -1;
        }
      }
    }

    /// <summary>
    /// A row is transparent when no needle from chkStart to chkEnd, capped at the action count, has
    /// an active or passive action other than Not. An empty range counts as transparent.
    /// </summary>
    private bool IsTransparentRow(IRowData row, int chkStart, int chkEnd)
    {
      bool result = true;
      INeedleDataNeedleAction naAct = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleAction1);
      INeedleDataNeedleAction naPas = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleAction2);
      for (int n = chkStart; (n <= chkEnd) && (n < naAct.Count()) && result; n++)
      {
        if (naAct[n] != NeedleActionId.Not || naPas[n] != NeedleActionId.Not)
        {
          result = false;
        }
      }
      return result;
    }

    /// <summary>
    /// Forwards to the InsertTechnicRow overload that takes state data, with -1 as the insert
    /// position and the default for replacing symbol ids with needle actions.
    /// </summary>
    private IRowData AddTechnicRow(IModuleData ke, int needleCount, SymbolId[] symbolesLeftSide, SymbolId symbolRepMid = SymbolId.K, SymbolId[] symbolesRightSide = null, int visualRowNumber = -1)
    {
      return InsertTechnicRow(ke.StateData, -1, needleCount, symbolesLeftSide, symbolRepMid, symbolesRightSide, visualRowNumber);
    }

    /// <summary>
    /// Unwraps the module to its StateData and forwards every argument unchanged to the overload
    /// that takes state data.
    /// </summary>
    private IRowData InsertTechnicRow(IModuleData ke, int insertRowPos, int needleCount, SymbolId[] symbolesLeftSide, SymbolId symbolRepMid = SymbolId.K, SymbolId[] symbolesRightSide = null, int visualRowNumber = -1, bool replaceSymbolIdsWitdNeedleActions = true)
    {
      return InsertTechnicRow(ke.StateData, insertRowPos, needleCount, symbolesLeftSide, symbolRepMid, symbolesRightSide, visualRowNumber, replaceSymbolIdsWitdNeedleActions);
    }
  }

}
