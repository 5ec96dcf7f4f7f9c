using System.Collections.ObjectModel;
namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Machine attribut <see cref="Machine.McAttribSystemFunction"/>.</summary>
    public interface IMcAttribSystemFunction : IDataContract {
        /// <summary>List of different system function combinations.</summary>
        IReadOnlyList<IEnumerable<SysFunction>> SysFuncCombinations { get; }

        /// <summary>Check combination of system functions.</summary>
        /// <param name="sysFunctions">System functions.</param>
        /// <returns>Valid, if combination is defined in combinations.</returns>
        bool CheckSysFktKomb(ReadOnlyCollection<SysFunction> sysFunctions);

        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribSystemFunction destination);
    }
}
