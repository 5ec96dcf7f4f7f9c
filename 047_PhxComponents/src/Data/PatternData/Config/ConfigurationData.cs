using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using static Phx.Components.Infrastructure.IoStatus;
using ITaskItemDataBase = Phx.Components.Data.ITaskItemDataBase;
using ITransactionTask = Phx.Components.Data.ITransactionTask;
using ITransactionClient = Phx.Components.Data.ITransactionClient;
using EventAggregator = Phx.Components.Infrastructure.EventAggregator;

#pragma warning disable 1591


// ReSharper disable once CheckNamespace
namespace Phx.Components.Data.PatternData.Config
{
  [DebuggerDisplay("Configuration: {DebuggerInfo}")]
  internal class ConfigurationData : IProjectConfigurationData, IConfigurationData, IDataContract, ISinglePatternConfigurationData, IModifyEnqueue, ITransactionClient
  {
    #region Constructor and members

    private readonly WeakEvent changedEvent = new WeakEvent();
    // store all own values, so only these can be serialized
    private readonly Dictionary<ConfigurationProperties, object> ownValues = new Dictionary<ConfigurationProperties, object>();
    private readonly IModifyEnqueue modifyEnqueue;
    private readonly ConfigurationData projectConfiguration;

    public ConfigurationData()
    {
      modifyEnqueue = null;
    }

    [UsedImplicitly]
    public ConfigurationData([NotNull] PatternCollection patternCollection)
    {
      modifyEnqueue = patternCollection;
    }

    [UsedImplicitly]
    public ConfigurationData([NotNull] ISinglePatternData singlePattern, [NotNull] ConfigurationData projectConfiguration)
    {
      modifyEnqueue = singlePattern;
      this.projectConfiguration = projectConfiguration;
      this.projectConfiguration.Changed += OnParentConfigurationChanged;
    }

    IPatternProjectData IConfigurationData.PatternProject => PatternProject;
    [NotNull]
    internal PatternProjectData PatternProject
                                                            {
      get
      {
        return IsProjectConfiguration
                 ? ((PatternCollection)modifyEnqueue).PatternProject
                 : ((SinglePatternData)modifyEnqueue).Order.PatternCollection.PatternProject;
      }
    }

    IPatternCollection IProjectConfigurationData.PatternCollection => ((PatternCollection)modifyEnqueue);

    ISinglePatternData ISinglePatternConfigurationData.SinglePattern => (SinglePatternData)modifyEnqueue;

    [CanBeNull] private SinglePatternData SinglePattern => modifyEnqueue as SinglePatternData;

    #endregion

    public bool IsProjectConfiguration => projectConfiguration == null;

    void IModifyEnqueue.SetModified()
    {
    }

    private void SetModified(ConfigurationProperties property)
    {
      void UpdateWaterMarkOfDesignState(DesignStateData designState)
      {
        switch (property)
        {
          case ConfigurationProperties.ProtectionRowsUsed:
          case ConfigurationProperties.ProtectionRowWithCombKe:
          case ConfigurationProperties.ProtectionRowWithoutCombKe:
          case ConfigurationProperties.ProtectionRowColorKey:
          case ConfigurationProperties.ProtectionRowColor2Key:
          case ConfigurationProperties.ProtectionRowKnotKe:
          case ConfigurationProperties.JacquardIntarsiaStartKe:
          case ConfigurationProperties.JacquardBlockStartKe:
          case ConfigurationProperties.JacquardBlockEndKe:
            designState.SetModified();
            break;
        }
      }

      if (projectConfiguration == null)
      {
        if (modifyEnqueue != null)
        {
          foreach (var order in PatternProject.PatternCollection.Orders)
          {
            foreach (var pattern in order.SinglePatterns)
            {
              if (pattern.TechnicState != null)
              {
                pattern.TechnicState.IsOutOfDate = true;
              }

              pattern.KnitProgram.IsKnitProgramOutOfDate = true;
              if (pattern.DesignState != null)
              {
                UpdateWaterMarkOfDesignState(pattern.DesignState);
              }
            }
          }
        }
      }
      else
      {
        if (SinglePattern != null)
        {
          if (SinglePattern.TechnicState != null)
          {
            SinglePattern.TechnicState.IsOutOfDate = true;
          }

          SinglePattern.KnitProgram.IsKnitProgramOutOfDate = true;
          if (SinglePattern.DesignState != null)
          {
            UpdateWaterMarkOfDesignState(SinglePattern.DesignState);
          }
        }
      }

      modifyEnqueue?.SetModified();
    }

    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
      modifyEnqueue?.UpdateModuleUsed(oldValue, newValue, source);
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      modifyEnqueue?.UpdateColorArrangementUsed(oldValue, newValue, source);
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      modifyEnqueue?.UpdateModuleArrangementUsed(oldValue, newValue, source);
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
      modifyEnqueue?.UpdatePatternElementUsed(oldValue, newValue, source);
    }

    public void UpdateYarnElementUsed(Yarn.YarnKey oldValue, Yarn.YarnKey newValue, IDataContract source)
    {
      modifyEnqueue?.UpdateYarnElementUsed(oldValue, newValue, source);
    }

    public void UpdateTableUsed(Data.Key16 oldKey, Data.Key16 newKey, Tables.TableKind targetTableKind, IDataContract source)
    {
      modifyEnqueue?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
    }

    public event EventHandler<EventArgs<ConfigurationProperties>> Changed
    {
      add => changedEvent.Add(value);
      remove => changedEvent.Remove(value);
    }

    public bool IsAnyValueChanged => ownValues.Count > 0;

    public UnionKeKeyOrId[] UsedKnittingElements => ownValues.Values.OfType<UnionKeKeyOrId>().ToArray();

    void IConfigurationData.CopyFrom(IConfigurationData configuration, ConfigurationProperties[] properties)
    {
      CopyFrom((ConfigurationData)configuration, properties);
    }

    public void CopyFrom(ConfigurationData configuration, ConfigurationProperties[] properties)
    {
      if (properties != null)
      {
        foreach (var property in properties)
        {
          if (configuration.ownValues.ContainsKey(property))
          {
            SetValue(property, configuration.ownValues[property]);
          }
        }
      }
      else
      {
        foreach (var item in configuration.ownValues)
        {
          SetValue(item.Key, item.Value);
        }
      }
    }

    private void OnParentConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
    {
      if (!ownValues.ContainsKey(e.Argument))
      {
        FireChangedEvent(e.Argument);
      }
    }

    public IReadOnlyCollection<ConfigurationProperties> GetNoneInheritProperties()
    {
      return ownValues.Keys;
    }

    public void ResetToParent(ConfigurationProperties configurationProperty)
    {
      RemoveValue(configurationProperty);
    }

    public void ReplaceKeIdToKey(ConfigurationProperties configurationProperty, UnionKeKeyOrId key)
    {
      if (ownValues.ContainsKey(configurationProperty))
      {
        if (this.GetValue<UnionKeKeyOrId>(configurationProperty).IsId)
        {
          SetValue(configurationProperty, key);
          return;
        }
      }

      if (projectConfiguration.GetValue<UnionKeKeyOrId>(configurationProperty).IsId)
      {
        projectConfiguration.SetValue(configurationProperty, key);
        return;
      }

      SetValue(configurationProperty, key);
    }

    private T GetValue<T>(ConfigurationProperties key)
    {
      if (ownValues.ContainsKey(key))
      {
        return (T)ownValues[key];
      }
      if (projectConfiguration == null)
      {
        return default(T);
      }
      return projectConfiguration.GetValue<T>(key);
    }

    public object GetValue(ConfigurationProperties key)
    {
      if (ownValues.ContainsKey(key))
      {
        return ownValues[key];
      }
      return projectConfiguration?.GetValue(key);
    }

    public void SetValue(ConfigurationProperties key, object value)
    {
      var changeKind = ConfigurationDataChangedMessage.ChangeKind.ValueSetFirstTime;
      var changed = true;
      if (ownValues.ContainsKey(key))
      {
        changeKind = ConfigurationDataChangedMessage.ChangeKind.ValueChanged;
      }

      ITransactionTask task = TransactionManagerAccess.Instance?.Current;
      if (task is { IsOpened: true })
      {
        var dataElem = task.CreateDataObjectElement(this);
        dataElem.Type = TransactionModification.Changed;
        dataElem.Reference = this;
        dataElem.Parameters.Add(key);
        if (changeKind == ConfigurationDataChangedMessage.ChangeKind.ValueChanged)
        {
          dataElem.Parameters.Add(ownValues[key]);
          dataElem.Parameters.Add(value);
        }
        else
        {
          dataElem.Parameters.Add(null);
          dataElem.Parameters.Add(value);
        }

        dataElem.Parameters.Add(changeKind);
        task.Add(dataElem);
      }

      // update used informations
      if (value is UnionKeKeyOrId)
      {
        var newUnion = (UnionKeKeyOrId)value;
        var oldUnion = ownValues.ContainsKey(key) ? (UnionKeKeyOrId)ownValues[key] : (UnionKeKeyOrId)Data.KeKey16.Empty;
        if (!oldUnion.IsEmpty)
        {
          if (oldUnion.IsId && newUnion.IsKey)
          {
            if (PatternProject.ModuleCollection.GetModuleRegionHost(newUnion.Key)?.Id == oldUnion.Id)
            {
              changed = false;
            }
          }

          if (oldUnion.Equals(value))
          {
            changed = false;
          }
        }

        UpdateModuleUsed(oldUnion, newUnion, this);
      }
      else
      {
        switch (key)
        {
          case ConfigurationProperties.ProtectionRowColorKey:
          case ConfigurationProperties.ProtectionRowColor2Key:
            if (value is Data.Key16)
            {
              var newKey16 = (Data.Key16)value;
              var oldKey16 = ownValues.ContainsKey(key) ? (Data.Key16)ownValues[key] : Data.Key16.Empty;
              UpdateTableUsed(oldKey16, newKey16, Tables.TableKind.Color, this);
            }

            break;
          case ConfigurationProperties.SintralPrintKeyRs17:
            if (value is Data.Key16)
            {
              var newKey16 = (Data.Key16)value;
              var oldKey16 = ownValues.ContainsKey(key) ? (Data.Key16)ownValues[key] : Data.Key16.Empty;
              UpdateTableUsed(oldKey16, newKey16, Tables.TableKind.SintralPrint, this);
            }

            break;
          default:
            break;
        }
      }

      ownValues[key] = value;
      if (changed && !IoStatus.IsLoadingOrCloningActive)
      {
        SetModified(key);
      }

      FireChangedEvent(key);
      if (ApplicationConfiguration.IsDataChangeEventEnabled)
      {
        EventAggregator.Publish(new ConfigurationDataChangedMessage(this, changeKind, key), propertyName: nameof(SetValue));
      }
    }

    #region DebuggerInfo

    [UsedImplicitly
#if !DEBUG
      , DebuggerBrowsable(DebuggerBrowsableState.Never)
#endif
    ]
    internal string DebuggerInfo
    {
      get
      {
        var singlePatternData = modifyEnqueue as ISinglePatternData;
        if (singlePatternData != null)
        {
          return "Inherited: SinglePattern (" + singlePatternData.Name + ")";
        }

        return "Not Inherited: PatternData";
      }
    }

    #endregion

    private void RemoveValue(ConfigurationProperties key)
    {
      if (projectConfiguration != null)
        if (ownValues.ContainsKey(key))
        {
          var changeKind = ConfigurationDataChangedMessage.ChangeKind.ValueChanged;
          ITransactionTask task = TransactionManagerAccess.Instance?.Current;
          if (task is { IsOpened: true })
          {
            var dataElem = task.CreateDataObjectElement(this);
            dataElem.Type = TransactionModification.Removed;
            dataElem.Reference = this;
            dataElem.Parameters.Add(key);
            dataElem.Parameters.Add(ownValues[key]);
            dataElem.Parameters.Add(null);
            dataElem.Parameters.Add(changeKind);
            task.Add(dataElem);
          }

          ownValues.Remove(key);

          SetModified(key);
          FireChangedEvent(key);
          if (ApplicationConfiguration.IsDataChangeEventEnabled)
          {
            EventAggregator.Publish(new ConfigurationDataChangedMessage(this, changeKind, key), propertyName: nameof(RemoveValue));
          }
        }
    }

    private void FireChangedEvent(ConfigurationProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<ConfigurationProperties>(property));
    }

    private void UpdateUsedInformationAfterLoad()
    {
      // set used in usedlist if on holder
      if (ownValues.ContainsKey(ConfigurationProperties.SintralPrintKeyRs17))
      {
        UpdateTableUsed(Data.Key16.Empty, SintralPrintKeyRs17, Tables.TableKind.SintralPrint, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.CombThreadOnePartKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, CombThreadOnePartKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.CombThreadTwoPartsKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, CombThreadTwoPartsKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.KnitInOnePartKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, KnitInOnePartKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.KnitInTwoPartsKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, KnitInTwoPartsKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.KnitInBetweenPartsKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, KnitInBetweenPartsKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.JacquardIntarsiaStartKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, JacquardIntarsiaStartKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.JacquardBlockStartKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, JacquardBlockStartKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.JacquardBlockEndKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, JacquardBlockEndKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.KnitYgHomeKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, KnitYgHomeKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.YgForOpenNeckKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, YgForOpenNeckKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowWithCombKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, ProtectionRowWithCombKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowWithoutCombKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, ProtectionRowWithoutCombKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowColorKey))
      {
        UpdateTableUsed(Data.Key16.Empty, ProtectionRowColorKey, Tables.TableKind.Color, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowColor2Key))
      {
        UpdateTableUsed(Data.Key16.Empty, ProtectionRowColor2Key, Tables.TableKind.Color, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowKnotKe))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, ProtectionRowKnotKe, this);
      }

      if (ownValues.ContainsKey(ConfigurationProperties.BorderFixationRightAndLeftKnittingElement))
      {
        UpdateModuleUsed((UnionKeKeyOrId)Data.KeKey16.Empty, BorderFixationRightAndLeftKnittingElement, this);
      }
    }

    public CuttedModuleFadeoutKind CuttedModuleFadeout
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.CuttedModuleFadeout), out CuttedModuleFadeoutKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.CuttedModuleFadeout, value.ToString());
    }

    public UnionKeKeyOrId FillingCuttedModuleFadeout
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.FillingCuttedModuleFadeout);
      set => SetValue(ConfigurationProperties.FillingCuttedModuleFadeout, value);
    }

    public byte FloatBindingDistance
    {
      get => GetValue<byte>(ConfigurationProperties.FloatBindingDistance);
      set => SetValue(ConfigurationProperties.FloatBindingDistance, value);
    }

    public bool CanPickUpOneNeedle
    {
      get => GetValue<bool>(ConfigurationProperties.AllowOneNeedlePickUp);
      set => SetValue(ConfigurationProperties.AllowOneNeedlePickUp, value);
    }

    public UnionKeKeyOrId JacquardIntarsiaStartKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.JacquardIntarsiaStartKe);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.JacquardIntarsiaStartKe, value);
      }
    }

    public UnionKeKeyOrId JacquardBlockStartKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.JacquardBlockStartKe);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.JacquardBlockStartKe, value);
      }
    }

    public ushort JacquardDefaultFloatWidth
    {
      get => GetValue<ushort>(ConfigurationProperties.JacquardDefaultFloatWidth);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.JacquardDefaultFloatWidth, value);
      }
    }

    public UnionKeKeyOrId JacquardBlockEndKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.JacquardBlockEndKe);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.JacquardBlockEndKe, value);
      }
    }

    public Sen1StartPosition Sen1StartPosition
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.Sen1StartPosition), out Sen1StartPosition value);
        return value;
      }
      set => SetValue(ConfigurationProperties.Sen1StartPosition, value.ToString());
    }

    public uint Sen1StartAtNeedleIndex
    {
      get => GetValue<uint>(ConfigurationProperties.Sen1StartAtNeedleIndex);
      set => SetValue(ConfigurationProperties.Sen1StartAtNeedleIndex, value);
    }

    public byte SensUsed
    {
      get => GetValue<byte>(ConfigurationProperties.SensUsed);
      set => SetValue(ConfigurationProperties.SensUsed, value);
    }

    public uint SenDistance
    {
      get => GetValue<uint>(ConfigurationProperties.SenDistance);
      set => SetValue(ConfigurationProperties.SenDistance, value);
    }

    public UnionKeKeyOrId KnitYgHomeKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnitYgHomeKe);
      set => SetValue(ConfigurationProperties.KnitYgHomeKe, value);
    }

    public UnionKeKeyOrId YgForOpenNeckKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.YgForOpenNeckKe);
      set => SetValue(ConfigurationProperties.YgForOpenNeckKe, value);
    }

    public bool UseProtectionRow
    {
      get => GetValue<bool>(ConfigurationProperties.ProtectionRowsUsed);
      set => SetValue(ConfigurationProperties.ProtectionRowsUsed, value);
    }

    public ProtectionRowColorModeKind ProtectionRowColorMode
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.ProtectionRowColorMode), out ProtectionRowColorModeKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.ProtectionRowColorMode, value.ToString());
    }

    public UnionKeKeyOrId ProtectionRowWithCombKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowWithCombKe);
      set => SetValue(ConfigurationProperties.ProtectionRowWithCombKe, value);
    }

    public UnionKeKeyOrId ProtectionRowWithoutCombKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowWithoutCombKe);
      set => SetValue(ConfigurationProperties.ProtectionRowWithoutCombKe, value);
    }

    public Data.Key16 ProtectionRowColorKey
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.ProtectionRowColorKey);
      set => SetValue(ConfigurationProperties.ProtectionRowColorKey, value);
    }

    public Data.Key16 ProtectionRowColor2Key
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.ProtectionRowColor2Key);
      set => SetValue(ConfigurationProperties.ProtectionRowColor2Key, value);
    }

    public UnionKeKeyOrId ProtectionRowKnotKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.ProtectionRowKnotKe);
      set => SetValue(ConfigurationProperties.ProtectionRowKnotKe, value);
    }

    public KwShapeCuttingOutKind KwShapeCuttingOut
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.KwShapeCuttingOutKind), out KwShapeCuttingOutKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.KwShapeCuttingOutKind, value.ToString());
    }

    public byte KwDistanceSleeveBody
    {
      get => GetValue<byte>(ConfigurationProperties.KwDistanceSleeveBody);
      set => SetValue(ConfigurationProperties.KwDistanceSleeveBody, value);
    }

    // new with r1228
    public bool IsMultiFabricPiecesActive
    {
      get => GetValue<bool>(ConfigurationProperties.IsMultiFabricPiecesActive);
      set => SetValue(ConfigurationProperties.IsMultiFabricPiecesActive, value);
    }

    public ushort MultiFabricPiecesNumberOfRepeats
    {
      get => GetValue<ushort>(ConfigurationProperties.MultiFabricPiecesNumberOfRepeats);
      set => SetValue(ConfigurationProperties.MultiFabricPiecesNumberOfRepeats, value);
    }

    public MultiFabricPieceDistanceMode MultiFabricPiecesDistanceMode
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.MultiFabricPiecesDistanceMode), out MultiFabricPieceDistanceMode value);
        return value;
      }
      set => SetValue(ConfigurationProperties.MultiFabricPiecesDistanceMode, value.ToString());
    }

    public ushort MultiFabricPiecesDistanceFromMiddleNeedles
    {
      get => GetValue<ushort>(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles);
      set => SetValue(ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles, value);
    }

    public ushort MultiFabricPiecesDistanceBetweenBordersNeedles
    {
      get => GetValue<ushort>(ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles);
      set => SetValue(ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles, value);
    }

    public MultiFabricPieceDistanceMode MultiFabricPiecesByDesignDistanceMode
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode), out MultiFabricPieceDistanceMode value);
        return value;
      }
      set => SetValue(ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode, value.ToString());
    }

    public ushort MultiFabricPiecesByDesignDistanceFromMiddleNeedles
    {
      get => GetValue<ushort>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles);
      set => SetValue(ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles, value);
    }

    public ushort MultiFabricPiecesByDesignDistanceBetweenBordersNeedles
    {
      get => GetValue<ushort>(ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles);
      set => SetValue(ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles, value);
    }

    // new with r1558
    public ushort YDF
    {
      get => GetValue<ushort>(ConfigurationProperties.YDF);
      set => SetValue(ConfigurationProperties.YDF, value);
    }

    public bool DoEqualizeRackingOnStroke
    {
      get => GetValue<bool>(ConfigurationProperties.EqualizeRackingOnStroke);
      set => SetValue(ConfigurationProperties.EqualizeRackingOnStroke, value);
    }

    public bool UseMiddleRacking
    {
      get => GetValue<bool>(ConfigurationProperties.UseMiddleRacking);
      set => SetValue(ConfigurationProperties.UseMiddleRacking, value);
    }

    public EqualizeRackingKind EqualizeRackingOnStrokeInSingleBedKnitting
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting), out EqualizeRackingKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting, value.ToString());
    }

    public bool DoOptimizeStrokeOnTechRun
    {
      get => GetValue<bool>(ConfigurationProperties.OptimizeStrokeOnTechRun);
      set => SetValue(ConfigurationProperties.OptimizeStrokeOnTechRun, value);
    }

    public bool DoOptimizeStrokeOnSecondTechRun
    {
      get => GetValue<bool>(ConfigurationProperties.OptimizeStrokeOnSecondTechRun);
      set => SetValue(ConfigurationProperties.OptimizeStrokeOnSecondTechRun, value);
    }

    public bool DoOptimizeYd
    {
      get => GetValue<bool>(ConfigurationProperties.YdOptimized);
      set => SetValue(ConfigurationProperties.YdOptimized, value);
    }

    public ushort YdDistanceFirstYc
    {
      get => GetValue<ushort>(ConfigurationProperties.YdDistanceFirstYc);
      set => SetValue(ConfigurationProperties.YdDistanceFirstYc, value);
    }

    public ushort YdDistanceYcStaggering
    {
      get => GetValue<ushort>(ConfigurationProperties.YdDistanceYcStaggering);
      set => SetValue(ConfigurationProperties.YdDistanceYcStaggering, value);
    }

    public ushort IkatNeedleCountForSystemSplit
    {
      get => GetValue<ushort>(ConfigurationProperties.IkatNeedleCountForSystemSplit);
      set => SetValue(ConfigurationProperties.IkatNeedleCountForSystemSplit, value);
    }

    #region Save/Load

    public bool IsConfigurationInitialized { get; private set; }

    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
      if (ownValues.Count > 0)
      {
        var version = schema[StorageDataIdentifier.dataset078];
        if (version != -1)
        {
          switch (version)
          {
            case 14: //r2019 Phase4
            {
              foreach (var item in ownValues)
              {
                switch (item.Key)
                {
                  case ConfigurationProperties.BorderFixationBehaviour:
                  case ConfigurationProperties.BorderFixationRightAndLeftKnittingElement:
                  case ConfigurationProperties.BorderFixationDistance:
                    break;
                  default:
                    if (item.Value != null)
                    {
                      var propertyElement = new YElement(item.Key.ToString());
                      propertyElement.SetAttributeValue("t0", item.Value.GetType().Name);
                      propertyElement.SetAttributeValue("t1", item.Value);
                      targetNode.Add(propertyElement);
                    }

                    break;
                }
              }

              targetNode.SetAttributeValue("v", version);
              break;
            }

            case 15: //r2019 Phase7
            {
              foreach (var item in ownValues)
              {
                if (item.Value != null)
                {
                  var propertyElement = new YElement(item.Key.ToString());
                  propertyElement.SetAttributeValue("t0", item.Value.GetType().Name);
                  propertyElement.SetAttributeValue("t1", item.Value);
                  targetNode.Add(propertyElement);
                }
              }

              targetNode.SetAttributeValue("v", version);
              break;
            }

            default:
              throw new VersionNotFoundException(GetType().FullName + ": " + version);
          }
        }
      }

      return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
    }

    public bool Load(YElement node)
    {
      var version = node.VersionAttribute();
      switch (version)
      {
        case -1:
        {
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
          return false;
        }

        case 4:
        {
          // process data
          foreach (var item in node.Elements())
          {
            if (item.Name.LocalName == "KnitInBeforeStart")
            {
              var attrib = item.Attribute("t1");
              if (attrib != null)
                if (bool.TryParse(attrib.Value, out bool value))
                  if (IsProjectConfiguration)
                  {
                    ownValues[ConfigurationProperties.KnitInBeforeStartByKind] = value ? KnitInBeforeStartKind.Free.ToString() : KnitInBeforeStartKind.Off.ToString();
                    if (!value)
                    {
                      ConvertingDataKinds.Add(ConvertDataKind.KnitInBeforeStart);
                    }
                  }
            }
            else if (item.Name.LocalName == "EqualizeRackingOnStrokeInSingleBedKnitting")
            {
              var attrib = item.Attribute("t1");
              if (attrib != null)
                if (bool.TryParse(attrib.Value, out bool value))
                {
                  ownValues[ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting] = value ? EqualizeRackingKind.EqualizeIfSameTakeDowns.ToString() : EqualizeRackingKind.DoNotEqualize.ToString();
                }
            }
            else if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
            else
            {
              switch (item.Name.LocalName)
              {
                case "JacquardIntarsiaEndKe":
                case "JacquardBlockStartColorKey":
                case "IsAutomaticClampOpenAfterRowCount":
                  break;
                case "IsAutomaticClampAndCutAfterStartAndEnd":
                {
                  for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
                  {
                    if (item.AttribIteratorName == "t1" && item.AttribIteratorValue(out bool value))
                      ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = value ? ClampAndCutMode.AutomaticClampCompletePattern.ToString() : ClampAndCutMode.ManualClampWithControlData.ToString();
                  }

                  break;
                }

                default:
                  FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                  break;
              }
            }
          }

          if (!IsProjectConfiguration)
          {
            foreach (var item in ownValues.ToList())
            {
              switch (item.Key)
              {
                case ConfigurationProperties.SensUsed:
                case ConfigurationProperties.SenDistance:
                case ConfigurationProperties.KnitInBeforeStartByKind:
                case ConfigurationProperties.UseClamp:
                case ConfigurationProperties.CombUsage:
                case ConfigurationProperties.JacquardIntarsiaStartKe:
                case ConfigurationProperties.JacquardBlockStartKe:
                case ConfigurationProperties.JacquardBlockEndKe:
                  ownValues.Remove(item.Key);
                  if (SinglePattern.TechnicState != null)
                  {
                    SinglePattern.TechnicState.IsOutOfDate = true;
                  }

                  SinglePattern.KnitProgram.IsKnitProgramOutOfDate = true;
                  break;
              }
            }

            if (IsCombthreadModule && UsedCombThreadType != CombThreadType.KnittingElement)
            {
              UsedCombThreadType = CombThreadType.KnittingElement;
            }

            if (!IsCombthreadModule && UsedCombThreadType != CombThreadType.SintralFunction)
            {
              UsedCombThreadType = CombThreadType.SintralFunction;
            }
          }

          foreach (var item in ownValues.ToList())
          {
            switch (item.Key)
            {
              case ConfigurationProperties.ValueNpk:
                if (ValueNpk == 0)
                {
                  ValueNpk = null;
                }

                break;
              case ConfigurationProperties.ValueNpsk:
                if (ValueNpsk == 0)
                {
                  ValueNpsk = null;
                }

                break;
              default:
                break;
            }
          }

          if (IsProjectConfiguration && false /* AutomaticClampAndCutMode == ClampAndCutMode.None: other version, no such member here */)
          {
            ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = ClampAndCutMode.AutomaticClampAfterStartAndEnd.ToString();
          }

          if (projectConfiguration == null)
          {
            if (ProtectionRowColorKey.Key == 0)
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
            }
            else
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
            }

            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }
          else
          {
            if (ownValues.TryGetValue(ConfigurationProperties.ProtectionRowColorKey, out var value))
            {
              if (ushort.Parse(value.ToString()) == 0)
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
              }
              else
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
              }
            }
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To2Required = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 5:
        {
          // process data
          foreach (var item in node.Elements())
          {
            if (item.Name.LocalName == "EqualizeRackingOnStrokeInSingleBedKnitting")
            {
              var attrib = item.Attribute("t1");
              if (attrib != null)
                if (bool.TryParse(attrib.Value, out bool value))
                {
                  ownValues[ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting] = value ? EqualizeRackingKind.EqualizeIfSameTakeDowns.ToString() : EqualizeRackingKind.DoNotEqualize.ToString();
                }
            }
            else if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
            else if (item.Name.LocalName == "IsAutomaticClampAndCutAfterStartAndEnd")
            {
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                if (item.AttribIteratorName == "t1" && item.AttribIteratorValue(out bool value))
                  ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = value ? ClampAndCutMode.AutomaticClampCompletePattern.ToString() : ClampAndCutMode.ManualClampWithControlData.ToString();
              }
            }
          }

          foreach (var item in ownValues.ToList())
          {
            switch (item.Key)
            {
              case ConfigurationProperties.ValueNpk:
                if (ValueNpk == 0)
                {
                  ValueNpk = null;
                }

                break;
              case ConfigurationProperties.ValueNpsk:
                if (ValueNpsk == 0)
                {
                  ValueNpsk = null;
                }

                break;
              default:
                break;
            }
          }

          if (IsProjectConfiguration && false /* AutomaticClampAndCutMode == ClampAndCutMode.None: other version, no such member here */)
          {
            ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = ClampAndCutMode.AutomaticClampAfterStartAndEnd.ToString();
          }

          if (projectConfiguration == null)
          {
            if (ProtectionRowColorKey.Key == 0)
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
            }
            else
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
            }

            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }
          else
          {
            if (ownValues.TryGetValue(ConfigurationProperties.ProtectionRowColorKey, out var value))
            {
              if (ushort.Parse(value.ToString()) == 0)
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
              }
              else
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
              }
            }
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To2Required = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 6:
        {
          // process data
          foreach (var item in node.Elements())
          {
            if (item.Name.LocalName == "EqualizeRackingOnStrokeInSingleBedKnitting")
            {
              var attrib = item.Attribute("t1");
              if (attrib != null)
                if (bool.TryParse(attrib.Value, out bool value))
                {
                  ownValues[ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting] = value ? EqualizeRackingKind.EqualizeIfSameTakeDowns.ToString() : EqualizeRackingKind.DoNotEqualize.ToString();
                }
            }
            else if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
            else if (item.Name.LocalName == "IsAutomaticClampAndCutAfterStartAndEnd")
            {
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                if (item.AttribIteratorName == "t1" && item.AttribIteratorValue(out bool value))
                  ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = value ? ClampAndCutMode.AutomaticClampCompletePattern.ToString() : ClampAndCutMode.ManualClampWithControlData.ToString();
              }
            }
          }

          if (IsProjectConfiguration && false /* AutomaticClampAndCutMode == ClampAndCutMode.None: other version, no such member here */)
          {
            ownValues[ConfigurationProperties.AutomaticClampAndCutMode] = ClampAndCutMode.AutomaticClampAfterStartAndEnd.ToString();
          }

          if (projectConfiguration == null)
          {
            if (ProtectionRowColorKey.Key == 0)
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
            }
            else
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
            }

            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }
          else
          {
            if (ownValues.TryGetValue(ConfigurationProperties.ProtectionRowColorKey, out var value))
            {
              if (ushort.Parse(value.ToString()) == 0)
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
              }
              else
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
              }
            }
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To2Required = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 7:
        case 8:
        case 9:
        case 10:
        {
          if (version < 9)
          {
            IsConvertFrom1To2Required = true;
          }

          // process data
          foreach (var item in node.Elements())
          {
            if (item.Name.LocalName == "EqualizeRackingOnStrokeInSingleBedKnitting")
            {
              var attrib = item.Attribute("t1");
              if (attrib != null)
                if (bool.TryParse(attrib.Value, out bool value))
                {
                  ownValues[ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting] = value ? EqualizeRackingKind.EqualizeIfSameTakeDowns.ToString() : EqualizeRackingKind.DoNotEqualize.ToString();
                }
            }
            else if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
            else if (item.Name.LocalName == "KwKnitInBetweenSleeveAndBody")
            {
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                if (item.AttribIteratorName == "t1")
                {
                  if (!item.AttribIteratorValue(out string value) || !UnionKeKeyOrId.TryParse(value, out UnionKeKeyOrId union))
                  {
                    FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                  }
                  else
                  {
                    ownValues[ConfigurationProperties.KwKnitToInterspace] = union;
                  }
                }
              }
            }
          }

          if (projectConfiguration == null)
          {
            if (ProtectionRowColorKey.Key == 0)
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
            }
            else
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
            }

            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }
          else
          {
            if (ownValues.TryGetValue(ConfigurationProperties.ProtectionRowColorKey, out var value))
            {
              if (ushort.Parse(value.ToString()) == 0)
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
              }
              else
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
              }
            }
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 11:
        {
          foreach (var item in node.Elements())
          {
            if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
          }

          if (projectConfiguration == null)
          {
            if (ProtectionRowColorKey.Key == 0)
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
            }
            else
            {
              ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
            }

            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }
          else
          {
            if (ownValues.TryGetValue(ConfigurationProperties.ProtectionRowColorKey, out var value))
            {
              if (ushort.Parse(value.ToString()) == 0)
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.Automatic;
              }
              else
              {
                ProtectionRowColorMode = ProtectionRowColorModeKind.UserDefined;
              }
            }
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 12:
        {
          foreach (var item in node.Elements())
          {
            if (Enum.TryParse(item.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = item.AttribIteratorFirst(); attributWork; attributWork = item.AttribIteratorNext())
              {
                switch (item.AttribIteratorName)
                {
                  case "t0":
                    if (!item.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, item.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!item.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!item.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!item.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!item.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!item.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!item.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!item.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!item.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!item.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!item.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, item.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
          }

          if (projectConfiguration == null)
          {
            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }

          IsConfigurationInitialized = true;
          IsConvertFrom1To17Required = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 13:
        case 14:
        {
          // process data
          for (var xmlKindActual = node.ElementIteratorXmlKindFirst(out var current); xmlKindActual is not XmlKind.None; xmlKindActual = node.ElementIteratorXmlKindNext(current))
          {
            if (Enum.TryParse(current.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = current.AttribIteratorFirst(); attributWork; attributWork = current.AttribIteratorNext())
              {
                switch (current.AttribIteratorName)
                {
                  case "t0":
                    if (!current.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, current.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!current.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!current.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!current.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!current.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!current.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!current.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!current.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!current.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!current.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!current.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!current.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
          }

          if (projectConfiguration == null)
          {
            BorderFixationBehaviour = BorderFixationBehaviourKind.UsedDefinedAtYarnCarriers;
            BorderFixationRightAndLeftKnittingElement = new UnionKeKeyOrId(Guid.Parse("76103FD9-6967-4EB8-A7FC-6EC47AE2A7BA")); // built-in knitting element
            BorderFixationDistance = 10;
          }

          IsConfigurationInitialized = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        case 15:
        {
          // process data
          for (var xmlKindActual = node.ElementIteratorXmlKindFirst(out var current); xmlKindActual is not XmlKind.None; xmlKindActual = node.ElementIteratorXmlKindNext(current))
          {
            if (Enum.TryParse(current.Name.LocalName, out ConfigurationProperties propertyKey))
            {
              string typeName = null;
              for (var attributWork = current.AttribIteratorFirst(); attributWork; attributWork = current.AttribIteratorNext())
              {
                switch (current.AttribIteratorName)
                {
                  case "t0":
                    if (!current.AttribIteratorValue(out typeName))
                    {
                      FileReportWriter.AddError(node.Name.LocalName, current.AttribIteratorName, FileReport.ErrorType.InvalidValue, isFatal: false);
                      break;
                    }
                    break;
                  case "t1":
                    switch (typeName)
                    {
                      case nameof(Boolean):
                        if (!current.AttribIteratorValue(out bool value_Boolean))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Boolean;
                        break;
                      case nameof(Byte):
                        if (!current.AttribIteratorValue(out byte value_Byte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Byte;
                        break;
                      case nameof(SByte):
                        if (!current.AttribIteratorValue(out sbyte value_SByte))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_SByte;
                        break;
                      case nameof(UInt16):
                        if (!current.AttribIteratorValue(out ushort value_UInt16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt16;
                        break;
                      case nameof(Int16):
                        if (!current.AttribIteratorValue(out short value_short))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_short;
                        break;
                      case nameof(UInt32):
                        if (!current.AttribIteratorValue(out uint value_UInt32))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_UInt32;
                        break;
                      case nameof(Double):
                        if (!current.AttribIteratorValue(out double value_double))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_double;
                        break;
                      case nameof(Guid):
                      case nameof(UnionKeyOrId):
                      case "UnionKeKeyOrId":
                        if (!current.AttribIteratorValue(out string value_String) || !UnionKeKeyOrId.TryParse(value_String, out UnionKeKeyOrId value_Union))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Union;
                        break;
                      case nameof(String):
                        if (!current.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_String;
                        break;
                      case "Key16":
                        if (!current.AttribIteratorValue(out value_String) || !Data.Key16.TryParse(value_String, out Data.Key16 value_Key16))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16;
                        break;
                      case "Key16[]":
                        if (!current.AttribIteratorValue(out value_String))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        if (string.IsNullOrEmpty(value_String))
                        {
                          break;
                        }

                        if (!value_String.TryParse(',', out Data.Key16[] value_Key16Array))
                        {
                          FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName + "Key", FileReport.ErrorType.InvalidValue, isFatal: false);
                          break;
                        }

                        ownValues[propertyKey] = value_Key16Array;
                        break;
                      default:
                        FileReportWriter.AddError(node.Name.LocalName, current.Name.LocalName, FileReport.ErrorType.NotImplemented, isFatal: false);
                        break;
                    }

                    break;
                  default:
                    break;
                }
              }
            }
          }

          IsConfigurationInitialized = true;
          UpdateUsedInformationAfterLoad();
          break;
        }

        default:
          FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, isFatal: false);
          break;
      }

      if (IsProjectConfiguration && false /* MultiFabricPiecesByDesignDistanceMode == MultiFabricPieceDistanceMode.None: other version, no such member here */)
      {
        ownValues[ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode] = MultiFabricPieceDistanceMode.FromMiddleToMiddle.ToString();
        ownValues[ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles] = (ushort)1;
        ownValues[ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles] = (ushort)1;

        ownValues[ConfigurationProperties.MultiFabricPiecesDistanceMode] = MultiFabricPieceDistanceMode.FromMiddleToMiddle.ToString();
        ownValues[ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles] = (ushort)1;
        ownValues[ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles] = (ushort)1;

        ownValues[ConfigurationProperties.MultiFabricPiecesNumberOfRepeats] = (ushort)2;
      }

      if (IsProjectConfiguration && MultiFabricPiecesNumberOfRepeats < 2)
      {
        ownValues[ConfigurationProperties.MultiFabricPiecesNumberOfRepeats] = (ushort)2;
      }

      if (IsProjectConfiguration)
      {
        if (FillingCuttedModuleFadeout.IsEmpty)
        {
          CuttedModuleFadeout = CuttedModuleFadeoutKind.CuttedAllFadeOut;
          FillingCuttedModuleFadeout = new UnionKeKeyOrId(ConstantId.DefaultNeedleActionId);
        }
      }

      if (JacquardDefaultFloatWidth == 0)
      {
        JacquardDefaultFloatWidth = 8;
      }

      return true;
    }

    #endregion

    #region Conversion

    public bool IsConvertFrom1To2Required { get; set; }

    public bool IsConvertFrom1To17Required { get; set; }

    internal void ConvertTo9()
    {
      var moduleAssignment = PatternProject.ModuleCollection;
      if (ownValues.ContainsKey(ConfigurationProperties.ProtectionRowKnotKe))
      {
        if (ProtectionRowKnotKe.Id == Guid.Parse("E148887B-FBD7-4420-BBA9-F709077963E9")
            || ProtectionRowKnotKe.IsKey && moduleAssignment.GetModuleRegionHost(ProtectionRowKnotKe.Key)?.Id == Guid.Parse("E148887B-FBD7-4420-BBA9-F709077963E9"))
        {
          ProtectionRowKnotKe = new UnionKeKeyOrId(Guid.Parse("FCB42AA0-9F12-4E5E-85E0-598CE601A887"));
        }
        else if (ProtectionRowKnotKe.Id == Guid.Parse("47D820F9-E325-4FE5-BFAF-50D5B219A993")
                 || ProtectionRowKnotKe.IsKey && moduleAssignment.GetModuleRegionHost(ProtectionRowKnotKe.Key)?.Id == Guid.Parse("47D820F9-E325-4FE5-BFAF-50D5B219A993"))
        {
          ProtectionRowKnotKe = new UnionKeKeyOrId(Guid.Parse("2376B6A8-5E2B-4907-9A15-11FC1672A7E0"));
        }
        else if (ProtectionRowKnotKe.Id == Guid.Parse("634F2BEB-0F78-4D1C-9A33-2AFEB7F77980")
                 || ProtectionRowKnotKe.IsKey && moduleAssignment.GetModuleRegionHost(ProtectionRowKnotKe.Key)?.Id == Guid.Parse("634F2BEB-0F78-4D1C-9A33-2AFEB7F77980"))
        {
          ProtectionRowKnotKe = new UnionKeKeyOrId(Guid.Parse("184753F8-0EC8-406F-8DFB-B66BDE53C8E9"));
        }
      }
    }

    #endregion

    public bool IsStitchLengthInMM
    {
      get => GetValue<bool>(ConfigurationProperties.StitchLengthInMM);
      set => SetValue(ConfigurationProperties.StitchLengthInMM, value);
    }

    public bool DoS0YOnMcStart
    {
      get => GetValue<bool>(ConfigurationProperties.S0YOnMcStart);
      set => SetValue(ConfigurationProperties.S0YOnMcStart, value);
    }

    public bool DoS0YBeforeMcStop
    {
      get => GetValue<bool>(ConfigurationProperties.S0YBeforeMcStop);
      set => SetValue(ConfigurationProperties.S0YBeforeMcStop, value);
    }

    public string MessageTextMcStop
    {
      get => GetValue<string>(ConfigurationProperties.MessageTextMcStop);
      set => SetValue(ConfigurationProperties.MessageTextMcStop, value);
    }

    public string FurtherCommands
    {
      get => GetValue<string>(ConfigurationProperties.FurtherCommands);
      set => SetValue(ConfigurationProperties.FurtherCommands, value);
    }

    public bool DoGroupTransferRows
    {
      get => GetValue<bool>(ConfigurationProperties.GroupTransferRows);
      set => SetValue(ConfigurationProperties.GroupTransferRows, value);
    }

    public bool DoMinimizeSintralByFunction
    {
      get => GetValue<bool>(ConfigurationProperties.MinimizeSintralByFunction);
      set => SetValue(ConfigurationProperties.MinimizeSintralByFunction, value);
    }

    public CycleSwitchInSintral CycleSwitchInSintralSetup2
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.CycleSwitchInSintralSetup2), out CycleSwitchInSintral value);
        return value;
      }
      set => SetValue(ConfigurationProperties.CycleSwitchInSintralSetup2, value.ToString());
    }

    public ushort ValueMsecK
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueMsecK);
      set => SetValue(ConfigurationProperties.ValueMsecK, value);
    }

    public ushort MsecKRows
    {
      get => GetValue<ushort>(ConfigurationProperties.MsecKRows);
      set => SetValue(ConfigurationProperties.MsecKRows, value);
    }

    public string CommentMsecK
    {
      get => GetValue<string>(ConfigurationProperties.CommentMsecK);
      set => SetValue(ConfigurationProperties.CommentMsecK, value);
    }

    public ushort ValueMsecI
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueMsecI);
      set => SetValue(ConfigurationProperties.ValueMsecI, value);
    }

    public string CommentMsecI
    {
      get => GetValue<string>(ConfigurationProperties.CommentMsecI);
      set => SetValue(ConfigurationProperties.CommentMsecI, value);
    }

    public ushort ValueMsecC
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueMsecC);
      set => SetValue(ConfigurationProperties.ValueMsecC, value);
    }

    public string CommentMsecC
    {
      get => GetValue<string>(ConfigurationProperties.CommentMsecC);
      set => SetValue(ConfigurationProperties.CommentMsecC, value);
    }

    public bool UseCarriageSpeedNpj
    {
      get => GetValue<bool>(ConfigurationProperties.UseCarriageSpeedNpj);
      set => SetValue(ConfigurationProperties.UseCarriageSpeedNpj, value);
    }

    public ushort ValueMsecNpj
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueMsecNpj);
      set => SetValue(ConfigurationProperties.ValueMsecNpj, value);
    }

    public string CommentMsecNpj
    {
      get => GetValue<string>(ConfigurationProperties.CommentMsecNpj);
      set => SetValue(ConfigurationProperties.CommentMsecNpj, value);
    }

    public short? ValueNpk
    {
      get => GetValue<short?>(ConfigurationProperties.ValueNpk);
      set => SetValue(ConfigurationProperties.ValueNpk, value);
    }

    public string CommentNpk
    {
      get => GetValue<string>(ConfigurationProperties.CommentNpk);
      set => SetValue(ConfigurationProperties.CommentNpk, value);
    }

    public short? ValueNpsk
    {
      get => GetValue<short?>(ConfigurationProperties.ValueNpsk);
      set => SetValue(ConfigurationProperties.ValueNpsk, value);
    }

    public string CommentNpsk
    {
      get => GetValue<string>(ConfigurationProperties.CommentNpsk);
      set => SetValue(ConfigurationProperties.CommentNpsk, value);
    }

    public short ValueNprRearToRight
    {
      get => GetValue<short>(ConfigurationProperties.ValueNprRearToRight);
      set => SetValue(ConfigurationProperties.ValueNprRearToRight, value);
    }

    public short ValueNprRearToLeft
    {
      get => GetValue<short>(ConfigurationProperties.ValueNprRearToLeft);
      set => SetValue(ConfigurationProperties.ValueNprRearToLeft, value);
    }

    public short ValueNprFrontToRight
    {
      get => GetValue<short>(ConfigurationProperties.ValueNprFrontToRight);
      set => SetValue(ConfigurationProperties.ValueNprFrontToRight, value);
    }

    public short ValueNprFrontToLeft
    {
      get => GetValue<short>(ConfigurationProperties.ValueNprFrontToLeft);
      set => SetValue(ConfigurationProperties.ValueNprFrontToLeft, value);
    }

    public string CommentNpr
    {
      get => GetValue<string>(ConfigurationProperties.CommentNpr);
      set => SetValue(ConfigurationProperties.CommentNpr, value);
    }

    public short ValueWmP
    {
      get => GetValue<short>(ConfigurationProperties.ValueWmP);
      set => SetValue(ConfigurationProperties.ValueWmP, value);
    }

    public string CommentWmP
    {
      get => GetValue<string>(ConfigurationProperties.CommentWmP);
      set => SetValue(ConfigurationProperties.CommentWmP, value);
    }

    public short ValueWmKP
    {
      get => GetValue<short>(ConfigurationProperties.ValueWmKP);
      set => SetValue(ConfigurationProperties.ValueWmKP, value);
    }

    public string CommentWmKP
    {
      get => GetValue<string>(ConfigurationProperties.CommentWmKP);
      set => SetValue(ConfigurationProperties.CommentWmKP, value);
    }

    public Data.Key16 SintralFunctionBeforeStartKey
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionBeforeStartKey);
      set => SetValue(ConfigurationProperties.SintralFunctionBeforeStartKey, value);
    }

    public Data.Key16 SintralFunctionCombTheadKey
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionCombTheadKey);
      set => SetValue(ConfigurationProperties.SintralFunctionCombTheadKey, value);
    }

    public Data.Key16 SintralFunctionCombThead2PieceKey
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionCombThead2PieceKey);
      set => SetValue(ConfigurationProperties.SintralFunctionCombThead2PieceKey, value);
    }

    public Data.Key16 SintralFunctionTransferKey
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionTransferKey);
      set => SetValue(ConfigurationProperties.SintralFunctionTransferKey, value);
    }

    public bool IsWarpUsingSwinging
    {
      get => GetValue<bool>(ConfigurationProperties.IsWarpUsingSwinging);
      set => SetValue(ConfigurationProperties.IsWarpUsingSwinging, value);
    }

    public short SizeTableCycle
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableCycle);
      set => SetValue(ConfigurationProperties.SizeTableCycle, value);
    }

    public bool IsSizeTableCorrectionOn
    {
      get => GetValue<bool>(ConfigurationProperties.IsSizeTableCorrectionOn);
      set => SetValue(ConfigurationProperties.IsSizeTableCorrectionOn, value);
    }

    public short SizeTableCorrectionLeft
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableCorrectionLeft);
      set => SetValue(ConfigurationProperties.SizeTableCorrectionLeft, value);
    }

    public short SizeTableCorrectionRight
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableCorrectionRight);
      set => SetValue(ConfigurationProperties.SizeTableCorrectionRight, value);
    }

    public short SizeTableHelpCounterLeft1
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterLeft1);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterLeft1, value);
    }

    public short SizeTableHelpCounterLeft2
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterLeft2);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterLeft2, value);
    }

    public short SizeTableHelpCounterLeft3
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterLeft3);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterLeft3, value);
    }

    public short SizeTableHelpCounterRight1
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterRight1);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterRight1, value);
    }

    public short SizeTableHelpCounterRight2
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterRight2);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterRight2, value);
    }

    public short SizeTableHelpCounterRight3
    {
      get => GetValue<short>(ConfigurationProperties.SizeTableHelpCounterRight3);
      set => SetValue(ConfigurationProperties.SizeTableHelpCounterRight3, value);
    }

    #region Overrides of ITransactionClient

    public void HandleRedoOperation(ITaskItemDataBase element)
    {
      if (element is ITaskItemDataObject itemData)
      {
        switch (itemData.Type)
        {
          case TransactionModification.Changed:
          {
            {
              if (itemData.Reference is ConfigurationData config)
              {
                var property = (ConfigurationProperties)itemData.Parameters[(int)ITransactionDataParameter.Key];
                var newValue = itemData.Parameters[(int)ITransactionDataParameter.UndoValue];
                var kind = (ConfigurationDataChangedMessage.ChangeKind)itemData.Parameters[(int)ITransactionDataParameter.ChangeKind];
                if (kind == ConfigurationDataChangedMessage.ChangeKind.ValueChanged)
                {
//The Table-Used informations is changing automatically.
                  config.SetValue(property, newValue);
                }
                else
                {
                  config.SetValue(property, newValue);
                }
              }

              break;
            }
          }
          case TransactionModification.Removed:
          {
            {
              if (itemData.Reference is ConfigurationData config)
              {
                var property = (ConfigurationProperties)itemData.Parameters[(int)ITransactionDataParameter.Key];
                var oldValue = itemData.Parameters[(int)ITransactionDataParameter.UndoValue];
                {
                  if (oldValue == null)
                  {
                    config.RemoveValue(property);
                  }
                  else
                  {
                    config.SetValue(property, oldValue);
                  }
                }

                break;
              }

              break;
            }
          }
        }
      }
    }

    public void HandleUndoOperation(ITaskItemDataBase element)
    {
      if (element is ITaskItemDataObject itemData)
      {
        switch (itemData.Type)
        {
          case TransactionModification.Changed:
          {
            {
              if (itemData.Reference is ConfigurationData config)
              {
                var property = (ConfigurationProperties)itemData.Parameters[(int)ITransactionDataParameter.Key];
                var oldValue = itemData.Parameters[(int)ITransactionDataParameter.CurrentValue];
                var kind = (ConfigurationDataChangedMessage.ChangeKind)itemData.Parameters[(int)ITransactionDataParameter.ChangeKind];
                if (kind == ConfigurationDataChangedMessage.ChangeKind.ValueChanged)
                {
                  config.SetValue(property, oldValue);
                }
                else
                {
                  config.ownValues.Remove(property);
                  if (ApplicationConfiguration.IsDataChangeEventEnabled)
                  {
                    EventAggregator.Publish(new ConfigurationDataChangedMessage(this, kind, property), propertyName: nameof(HandleUndoOperation));
                  }
                }
              }

              break;
            }
          }
          case TransactionModification.Removed:
          {
            {
              if (itemData.Reference is ConfigurationData config)
              {
                var property = (ConfigurationProperties)itemData.Parameters[(int)ITransactionDataParameter.Key];
                var oldValue = itemData.Parameters[(int)ITransactionDataParameter.CurrentValue];
                if (oldValue != null)
                {
                  config.SetValue(property, oldValue);
                }
              }

              break;
            }
          }
        }
      }
    }

    public void ResetChanges()
    {
    }

    public void UpdateTransactionClient()
    {
    }

    #endregion

    public YarnLengthControlWorkingMode YarnLengthControlWorkingMode
    {
      get
      {
        if (!Enum.TryParse(GetValue<string>(ConfigurationProperties.YlcWm), out YarnLengthControlWorkingMode value))
        {
          return YarnLengthControlWorkingMode.None;
        }

        return value;
      }
      set => SetValue(ConfigurationProperties.YlcWm, value.ToString());
    }

    public string YarnLengthControlWorkingModeDescription
    {
      get => GetValue<string>(ConfigurationProperties.YlcWmD);
      set => SetValue(ConfigurationProperties.YlcWmD, value);
    }

    public short YarnLengthControlCorrectionAllWheels
    {
      get => GetValue<short>(ConfigurationProperties.YlcCw);
      set => SetValue(ConfigurationProperties.YlcCw, value);
    }

    public string YarnLengthControlCorrectionAllWheelsDescription
    {
      get => GetValue<string>(ConfigurationProperties.YlcCwD);
      set => SetValue(ConfigurationProperties.YlcCwD, value);
    }

    public ushort YarnLengthControlMaxDeviationPerRow
    {
      get => GetValue<ushort>(ConfigurationProperties.YlcMdr);
      set => SetValue(ConfigurationProperties.YlcMdr, value);
    }

    public string YarnLengthControlMaxDeviationPerRowDescription
    {
      get => GetValue<string>(ConfigurationProperties.YlcMdrD);
      set => SetValue(ConfigurationProperties.YlcMdrD, value);
    }

    public short YarnLengthControlCorrectionOriginal
    {
      get => GetValue<short>(ConfigurationProperties.YlcCo);
      set => SetValue(ConfigurationProperties.YlcCo, value);
    }

    public string YarnLengthControlCorrectionOriginalDescription
    {
      get => GetValue<string>(ConfigurationProperties.YlcCoD);
      set => SetValue(ConfigurationProperties.YlcCoD, value);
    }

    public short YarnLengthControlMinDistanceOriginal
    {
      get => GetValue<short>(ConfigurationProperties.YlcMdo);
      set => SetValue(ConfigurationProperties.YlcMdo, value);
    }

    public short YarnLengthControlMinDistanceOriginalChangedNeedles
    {
      get => GetValue<short>(ConfigurationProperties.YlcMdoN);
      set => SetValue(ConfigurationProperties.YlcMdoN, value);
    }

    public string YarnLengthControlMinDistanceOriginalDescription
    {
      get => GetValue<string>(ConfigurationProperties.YlcMdoD);
      set => SetValue(ConfigurationProperties.YlcMdoD, value);
    }

    public SeparatePatternAreasInstruction SeparatePatternAreasInstruction
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.SeparatePatternAreasInstruction), out SeparatePatternAreasInstruction value);
        return value;
      }
      set => SetValue(ConfigurationProperties.SeparatePatternAreasInstruction, value.ToString());
    }

    public bool IsSwitchOffFabriceSensorOnW0
    {
      get => GetValue<bool>(ConfigurationProperties.SwitchOfFabriceSensorOnW0);
      set => SetValue(ConfigurationProperties.SwitchOfFabriceSensorOnW0, value);
    }

    public bool CanHaveDifferentStichLengthOnRow
    {
      get => GetValue<bool>(ConfigurationProperties.DifferentStichLengthOnRows);
      set => SetValue(ConfigurationProperties.DifferentStichLengthOnRows, value);
    }

    public bool CanHaveDifferentStichLengthShapeEdge
    {
      get => GetValue<bool>(ConfigurationProperties.DifferentStichLengthShapeEdge);
      set => SetValue(ConfigurationProperties.DifferentStichLengthShapeEdge, value);
    }

    public YcCombineKind YcCombineInstruction
    {
      get
      {
        if (!Enum.TryParse(GetValue<string>(ConfigurationProperties.YcCombineInstruction), out YcCombineKind value))
        {
          // return YcCombineKind.Automatic; (other version: YcCombineKind holds no Automatic)
        }

        return value;
      }
      set => SetValue(ConfigurationProperties.YcCombineInstruction, value.ToString());
    }

    public bool YcCombineIncludeRowsWithCA
    {
      get => GetValue<bool>(ConfigurationProperties.YcCombineIncludeRowsWithCA);
      set => SetValue(ConfigurationProperties.YcCombineIncludeRowsWithCA, value);
    }

    public ushort AdditionalDistanceForYcCorrection
    {
      get => GetValue<ushort>(ConfigurationProperties.AdditionalDistanceForYcCorrection);
      set => SetValue(ConfigurationProperties.AdditionalDistanceForYcCorrection, value);
    }

    public KnittingInRackingCollect KnittingInRackingCollect
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.KnittingInRackingCollect), out KnittingInRackingCollect value);
        return value;
      }
      set => SetValue(ConfigurationProperties.KnittingInRackingCollect, value.ToString());
    }

    public bool CanShiftNeedleActionWhileKnitInRacking
    {
      get => GetValue<bool>(ConfigurationProperties.KnittingInRackingShiftNeedleAction);
      set => SetValue(ConfigurationProperties.KnittingInRackingShiftNeedleAction, value);
    }

    public bool UseKnittingInRacking
    {
      get => GetValue<bool>(ConfigurationProperties.KnittingInRacking);
      set => SetValue(ConfigurationProperties.KnittingInRacking, value);
    }

    public ushort ValueNpjP
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueNpjP);
      set => SetValue(ConfigurationProperties.ValueNpjP, value);
    }

    public ushort ValueNpjN
    {
      get => GetValue<ushort>(ConfigurationProperties.ValueNpjN);
      set => SetValue(ConfigurationProperties.ValueNpjN, value);
    }

    public bool IsNPJCombineYarnCarriers
    {
      get => GetValue<bool>(ConfigurationProperties.IsNPJCombineYarnCarriers);
      set => SetValue(ConfigurationProperties.IsNPJCombineYarnCarriers, value);
    }

    public bool KnitTuckWithNonLoopSunkenTuck
    {
      get => GetValue<bool>(ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck);
      set => SetValue(ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck, value);
    }

    public bool IsBorderFixationForMultipleYarnCarriersPerRow
    {
      get => GetValue<bool>(ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow);
      set => SetValue(ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow, value);
    }

    public BorderFixationBehaviourKind BorderFixationBehaviour
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.BorderFixationBehaviour), out BorderFixationBehaviourKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.BorderFixationBehaviour, value.ToString());
    }

    public UnionKeKeyOrId BorderFixationRightAndLeftKnittingElement
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.BorderFixationRightAndLeftKnittingElement);
      set => SetValue(ConfigurationProperties.BorderFixationRightAndLeftKnittingElement, value);
    }

    public ushort BorderFixationDistance
    {
      get => GetValue<ushort>(ConfigurationProperties.BorderFixationDistance);
      set => SetValue(ConfigurationProperties.BorderFixationDistance, value);
    }

    public bool IsLockYarnAreaFixationWeft
    {
      get => GetValue<bool>(ConfigurationProperties.IsLockYarnAreaFixationWeft);
      set => SetValue(ConfigurationProperties.IsLockYarnAreaFixationWeft, value);
    }

    public ushort KwOpenMainTakeDownAfterNarrowingCount
    {
      get => GetValue<ushort>(ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount);
      set => SetValue(ConfigurationProperties.KwOpenMainTakeDownAfterNarrowingCount, value);
    }

    public KwOpenMainTakeDownKind KwOpenMainTakeDownMethod
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.KwOpenMainTakeDownMethod), out KwOpenMainTakeDownKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.KwOpenMainTakeDownMethod, value.ToString());
    }

    public TakeDownInEmptyStrokesKind TakeDownInEmptyStrokes
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.TakeDownInEmptyStrokes), out TakeDownInEmptyStrokesKind value);
        return value;
      }
      set => SetValue(ConfigurationProperties.TakeDownInEmptyStrokes, value.ToString());
    }

    public byte KwOpenMainTakeDownWaitingTimeSeconds
    {
      get => GetValue<byte>(ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds);
      set => SetValue(ConfigurationProperties.KwOpenMainTakeDownWaitingTimeSeconds, value);
    }

    public bool KwWideningCorrection
    {
      get => GetValue<bool>(ConfigurationProperties.KwWideningCorrection);
      set => SetValue(ConfigurationProperties.KwWideningCorrection, value);
    }

    public bool IsAutomaticKnitInFromOppositeSide
    {
      get => GetValue<bool>(ConfigurationProperties.IsAutomaticKnitInFromOppositeSide);
      set => SetValue(ConfigurationProperties.IsAutomaticKnitInFromOppositeSide, value);
    }

    public bool CanReducedCombHooks
    {
      get => GetValue<bool>(ConfigurationProperties.ReducedCombHooks);
      set => SetValue(ConfigurationProperties.ReducedCombHooks, value);
    }

    public bool IsClampingDisableAfterKnitIn
    {
      get => GetValue<bool>(ConfigurationProperties.ClampingDisableAfterKnitIn);
      set => SetValue(ConfigurationProperties.ClampingDisableAfterKnitIn, value);
    }

    public CombThreadType UsedCombThreadType
    {
      get
      {
        if (!Enum.TryParse(GetValue<string>(ConfigurationProperties.UsedCombThreadType), out CombThreadType value))
        {
          if (GetValue<string>(ConfigurationProperties.UsedCombThreadType) == "Dalranix" || GetValue<string>(ConfigurationProperties.UsedCombThreadType) == "Custom")
          {
            value = CombThreadType.KnittingElement;
          }
        }

        return value;
      }
      set => SetValue(ConfigurationProperties.UsedCombThreadType, value.ToString());
    }

    public bool IsKnittingPieceTransitionKePathDalranix
    {
      get => GetValue<bool>(ConfigurationProperties.IsKnittingPieceTransitionKePathDalranix);
      set => SetValue(ConfigurationProperties.IsKnittingPieceTransitionKePathDalranix, value);
    }

    public bool IsKnittingPieceTransition2PiecesKePathDalranix
    {
      get => GetValue<bool>(ConfigurationProperties.IsKnittingPieceTransition2PiecesKePathDalranix);
      set => SetValue(ConfigurationProperties.IsKnittingPieceTransition2PiecesKePathDalranix, value);
    }

    public ClampAndCutMode AutomaticClampAndCutMode
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.AutomaticClampAndCutMode), out ClampAndCutMode value);
        return value;
      }
      set => SetValue(ConfigurationProperties.AutomaticClampAndCutMode, value.ToString());
    }

    public ushort AutomaticClampOpenRowCount
    {
      get => GetValue<ushort>(ConfigurationProperties.AutomaticClampOpenRowCount);
      set => SetValue(ConfigurationProperties.AutomaticClampOpenRowCount, value);
    }

    public bool IsAutomaticClampInEmptyRowAndNarrowing
    {
      get => GetValue<bool>(ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing);
      set => SetValue(ConfigurationProperties.IsAutomaticClampInEmptyRowAndNarrowing, value);
    }

    public UnionKeKeyOrId KwKnitToInterspace
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KwKnitToInterspace);
      set => SetValue(ConfigurationProperties.KwKnitToInterspace, value);
    }

    public UnionKeKeyOrId CombThreadOnePartKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.CombThreadOnePartKe);
      set => SetValue(ConfigurationProperties.CombThreadOnePartKe, value);
    }

    public UnionKeKeyOrId CombThreadTwoPartsKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.CombThreadTwoPartsKe);
      set => SetValue(ConfigurationProperties.CombThreadTwoPartsKe, value);
    }

    public KnitInBeforeStartKind KnitInBeforeStart
    {
      get
      {
        var text = GetValue<string>(ConfigurationProperties.KnitInBeforeStartByKind);
        if (string.IsNullOrEmpty(text))
        {
          text = "Free";
          SetValue(ConfigurationProperties.KnitInBeforeStartByKind, text);
        }

        Enum.TryParse(text, out KnitInBeforeStartKind value);
        return value;
      }
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.KnitInBeforeStartByKind, value.ToString());
      }
    }

    public UnionKeKeyOrId KnitInOnePartKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnitInOnePartKe);
      set => SetValue(ConfigurationProperties.KnitInOnePartKe, value);
    }

    public UnionKeKeyOrId KnitInTwoPartsKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnitInTwoPartsKe);
      set => SetValue(ConfigurationProperties.KnitInTwoPartsKe, value);
    }

    public UnionKeKeyOrId KnitInBetweenPartsKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnitInBetweenPartsKe);
      set => SetValue(ConfigurationProperties.KnitInBetweenPartsKe, value);
    }

    public CombUsage CombUsage
    {
      get
      {
        Enum.TryParse(GetValue<string>(ConfigurationProperties.CombUsage), out CombUsage value);
        return value;
      }
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.CombUsage, value.ToString());
      }
    }

    public bool IsCombthreadModule
    {
      get => GetValue<bool>(ConfigurationProperties.IsCombthreadModule);
      set => SetValue(ConfigurationProperties.IsCombthreadModule, value);
    }

    public bool IsClampingAtCastOff
    {
      get => GetValue<bool>(ConfigurationProperties.IsClampingAtCastOff);
      set => SetValue(ConfigurationProperties.IsClampingAtCastOff, value);
    }

    public bool UseClamp
    {
      get => GetValue<bool>(ConfigurationProperties.UseClamp);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.UseClamp, value);
      }
    }

    public ushort RowsToCloseClampAfterStart
    {
      get => GetValue<ushort>(ConfigurationProperties.RowsToCloseClampAfterStart);
      set
      {
        if (projectConfiguration == null)
          SetValue(ConfigurationProperties.RowsToCloseClampAfterStart, value);
      }
    }

    public Data.Key16 SintralPrintKeyRs17
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralPrintKeyRs17);
      set
      {
        UpdateTableUsed(SintralPrintKeyRs17, value, Tables.TableKind.SintralPrint, this);
        SetValue(ConfigurationProperties.SintralPrintKeyRs17, value);
      }
    }

    public bool UseCombFromSintralPrint
    {
      get => GetValue<bool>(ConfigurationProperties.CombBySintralPrint);
      set => SetValue(ConfigurationProperties.CombBySintralPrint, value);
    }

    public UnionKeKeyOrId KnittingPieceTransitionKe
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnittingPieceTransitionKe);
      set => SetValue(ConfigurationProperties.KnittingPieceTransitionKe, value);
    }

    public UnionKeKeyOrId KnittingPieceTransitionKe2Pieces
    {
      get => GetValue<UnionKeKeyOrId>(ConfigurationProperties.KnittingPieceTransitionKe2Pieces);
      set => SetValue(ConfigurationProperties.KnittingPieceTransitionKe2Pieces, value);
    }

    public Data.Key16 SintralFunctionKnittingPieceTransition
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionKnittingPieceTransition);
      set => SetValue(ConfigurationProperties.SintralFunctionKnittingPieceTransition, value);
    }

    public Data.Key16 SintralFunctionKnittingPieceTransition2Pieces
    {
      get => GetValue<Data.Key16>(ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces);
      set => SetValue(ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces, value);
    }

    public bool IsKnittingPieceTransitionModule
    {
      get => GetValue<bool>(ConfigurationProperties.IsKnittingPieceTransitionModule);
      set => SetValue(ConfigurationProperties.IsKnittingPieceTransitionModule, value);
    }

    public bool IsCombThreadOnePartKePathDalranix
    {
      get => GetValue<bool>(ConfigurationProperties.IsCombThreadOnePartKePathDalranix);
      set => SetValue(ConfigurationProperties.IsCombThreadOnePartKePathDalranix, value);
    }

    public bool IsCombThreadTwoPartsKePathDalranix
    {
      get => GetValue<bool>(ConfigurationProperties.IsCombThreadTwoPartsKePathDalranix);
      set => SetValue(ConfigurationProperties.IsCombThreadTwoPartsKePathDalranix, value);
    }
  }
}
