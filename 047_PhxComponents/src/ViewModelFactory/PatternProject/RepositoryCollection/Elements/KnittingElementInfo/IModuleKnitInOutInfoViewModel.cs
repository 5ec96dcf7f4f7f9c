/*
 * Declares knit-in/out info for a module: repetition widths and a flag for an attribute in a
 * separate row, with change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public interface IModuleKnitInOutInfoViewModel : INotifyPropertyChanged
    {
        IEnumerable<int> RepetitionsWidth { get; }

        bool HasAttributeInSeparateRow { get; }
    }
}
