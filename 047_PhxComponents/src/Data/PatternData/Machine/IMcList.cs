using System.Collections.ObjectModel;
namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Provide a list of all supported machines.</summary>
    public interface IMcList : IDataContract {
        /// <summary>All supported machines.</summary>
        ReadOnlyCollection<IMcListItem> PossibleDalranixMachines { get; }
    }

    /// <summary>Machine item.</summary>
    public interface IMcListItem {


        /// <summary>Dalranix Machine id.</summary>
        int DalranixMachineID { get; set; }

        /// <summary>Dk number.</summary>
        int DkNo { get; set; }

        /// <summary>Type name of the machine.</summary>
        string TypeName { get; set; }

        /// <summary>Annotation.</summary>
        string Annotation { get; set; }

        /// <summary>Cpu name of machine.</summary>
        string CPU { get; set; }

        /// <summary>Minimal cpu os version.</summary>
        int CPUVersion { get; set; }

        /// <summary>Component type = 0 for sintral.</summary>
        int ComponentType { get; set; }

        /// <summary>Count of systems.</summary>
        int SysCount { get; set; }

        /// <summary>Distance between systems.</summary>
        double SysDistance { get; set; }

        /// <summary>Knitting area width.</summary>
        double NBWidth { get; set; }

        /// <summary>Tandem possible.</summary>
        bool Tandem { get; set; }

        /// <summary>Setup type one exists.</summary>
        bool SetupTyp1 { get; set; }

        /// <summary>Setup type two exists.</summary>
        bool SetupTyp2 { get; set; }

        /// <summary>Number of yarn carrier.</summary>
        int YcTrackCount { get; set; }

        /// <summary>
        /// The only getter-only member of the item. All other members are settable.
        /// </summary>
        IReadOnlyCollection<YcType> SupportedYcTypes { get; }
    }
}
