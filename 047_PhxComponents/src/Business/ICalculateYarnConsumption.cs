/*
 * Works out yarn consumption and weight for a single pattern, as dictionaries keyed by Key16 or as
 * report rows, plus grams per meter for one table yarn and yarn lengths for a technic state.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    [Guid("86566E25-2CEC-4BAC-A68F-629085AABEE6")]
    public interface ICalculateYarnConsumption
    {
        /// <summary>
        /// The length per yarn carrier arrives as a string, and the result is a bool.
        /// </summary>
        bool CalculateWeightPerYarn(string lengthPerYarnCarrier, ISinglePatternData singlePattern);

        IDictionary<Key16, YarnConsumptionValue> GetYarnConsumption(ISinglePatternData singlePattern);

        IDictionary<Key16, YarnConsumptionValue>
        GetColorConsumptionForYcWithoutYarnDefiniton(ISinglePatternData singlePattern);

        IList<YarnConsumptionForReport> GetYcAndYarnConsumption(ISinglePatternData singlePattern);

        /// <summary>
        /// Takes a single table yarn reference rather than a pattern and returns a double.
        /// </summary>
        double GetGrammPerMeter(ITableItemRefYarn currentYarn);

        /// <summary>
        /// Berechnet die Fadenlängen für die Fadenträger, falls hierfür Werte hinterlegt sind.
        /// </summary>
        bool CalculateYarnLength([NotNull] ITechnicStateData technicState);
    }
}
