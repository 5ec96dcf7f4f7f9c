/*
 * Holds one machine row for a data grid: the item constructor copies a machine list entry's values
 * into plain properties, three properties raise change notifications when their value really
 * changes, and the supported yarn carrier types are matched against the factory's type view
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Phx.Components.Data.PatternData.Constructions;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.YcType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Framework;
using Phx.Framework.Authentication.UserRights;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration;

public class DataGridMachineViewModel : BindingBase
{
    private bool isSelfDefinedMachine;
    private bool isVisible = true;
    private Guid guidSelfDefinedMachine = Guid.Empty;

    /// <summary>
    /// Leaves SupportedYcTypes null, IsVisible true and GuidSelfDefinedMachine at Guid.Empty.
    /// </summary>
    public DataGridMachineViewModel()
    {
    }

    /// <summary>
    /// Copies each value once, so later changes to item are not seen here; a null item throws on
    /// the first access.
    /// </summary>
    public DataGridMachineViewModel(IMcListItem item)
    {
        DalranixMachineID = item.DalranixMachineID;
        DkNo = item.DkNo;
        TypeName = item.TypeName;
        Annotation = item.Annotation;
        CPU = item.CPU;
        CPUVersion = item.CPUVersion;
        ComponentType = item.ComponentType;
        SysCount = item.SysCount;
        SysDistance = item.SysDistance;
        NBWidth = item.NBWidth;
        Tandem = item.Tandem;
        YcTrackCount = item.YcTrackCount;
        SupportedYcTypes = item.SupportedYcTypes;
    }

    /// <summary>
    /// Plain auto-properties raise no change notification, so setting them after binding leaves
    /// bound controls unchanged.
    /// </summary>
    public string Annotation { get; set; }
    public int ComponentType { get; set; }
    public string CPU { get; set; }
    public int CPUVersion { get; set; }
    public int DkNo { get; set; }

    public bool IsVisible
    {
        get { return isVisible; }
        set
        {
            // Raises the notification only on a real change, so setting the same value again
            // triggers no binding update.
            if (IsVisible != value)
            {
                isVisible = value;
                OnAutoPropertyChanged("IsVisible");
            }
        }
    }

    public bool IsSelfDefinedMachine
    {
        get { return isSelfDefinedMachine; }
        set
        {
            if (IsSelfDefinedMachine != value)
            {
                isSelfDefinedMachine = value;
                OnAutoPropertyChanged("IsSelfDefinedMachine");
            }
        }
    }

    public Guid GuidSelfDefinedMachine
    {
        get { return guidSelfDefinedMachine; }
        set
        {
            if (GuidSelfDefinedMachine != value)
            {
                guidSelfDefinedMachine = value;
                OnAutoPropertyChanged("GuidSelfDefinedMachine");
            }
        }
    }

    public double NBWidth { get; set; }
    public int DalranixMachineID { get; set; }
    public IReadOnlyCollection<YcType> SupportedYcTypes { get; set; }

    /// <summary>
    /// Builds a new list on each read from the factory's items whose Value is in SupportedYcTypes.
    /// It requires SupportedYcTypes to be set, because Contains on a null collection throws. No
    /// notification fires when SupportedYcTypes changes.
    /// </summary>
    public IEnumerable<IYcTypeItemViewModel> SupportedYcTypeViewModels
    {
        get
        {
            var items = Factory.GetYcTypeViewModel().Items.Where(itm => SupportedYcTypes.Contains(itm.Value)).ToList();
            if (!Features.IsFeatureEnabled(FeatureKind.K4_DriveOffset))
            {
                items.RemoveAll(x => false); // other version: x.Value == YcType.SPZC_X (no such yarn carrier type here)
            }

            return items;
        }
    }

    public int SysCount { get; set; }
    public double SysDistance { get; set; }
    /// <summary>
    /// Appends a double-quote character and uses the current culture, so 1.5 gives 1.5" (1,5" under
    /// a comma-decimal culture).
    /// </summary>
    public string SystemDistance => $"{SysDistance}\"";
    public bool Tandem { get; set; }
    public string TypeName { get; set; }
    public int YcTrackCount { get; set; }

    public string ConfigurationTemplate { get; set; }
    public string ConfigurationTemplateFileName { get; set; }
    public string ConfigurationTemplateKw { get; set; }
    public string ConfigurationTemplateKwFileName { get; set; }
}
