/*
 * Three stagger lookups share one shape: given a track, each writes a left and a right int through
 * out parameters, in plain, clamp and Kaw variants. YDF is writable, and AttributeChanged reports
 * YcStaggerProperties.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineYcStaggerViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribYcStagger DataAttribute { get; }
    int YDF { get; set; }

    void GetStagger(int track, out int left, out int right);

    void GetStaggerClamp(int track, out int left, out int right);

    void GetStaggerKaw(int track, out int left, out int right);

    event EventHandler<EventArgs<YcStaggerProperties>>? AttributeChanged;
}
