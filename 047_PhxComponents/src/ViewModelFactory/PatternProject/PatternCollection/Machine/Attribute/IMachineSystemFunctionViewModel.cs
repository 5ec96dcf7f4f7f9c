/*
 * Offers SysFuncCombinations as a sequence of SysFunction groups. CheckSysFktKomb takes a
 * read-only list of SysFunction values and returns a bool, and DataAttribute exposes the
 * IMcAttribSystemFunction record.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineSystemFunctionViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    IMcAttribSystemFunction DataAttribute { get; }

    IEnumerable<IEnumerable<SysFunction>> SysFuncCombinations { get; }

    bool CheckSysFktKomb(System.Collections.ObjectModel.ReadOnlyCollection<SysFunction> sysFunctions);
}
