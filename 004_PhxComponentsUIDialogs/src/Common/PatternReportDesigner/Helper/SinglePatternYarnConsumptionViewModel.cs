using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;

namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    /// <summary>
    /// One row of a pattern's yarn consumption table in the pattern report (written here; no file
    /// declared it): the colour or yarn of the consumption with the weight and length calculated for
    /// the pattern. <see cref="PatternInformation"/> labels the columns Name, Weight, Length and
    /// Description.
    /// </summary>
    public class SinglePatternYarnConsumptionViewModel
    {
        /// <summary>
        /// A colour's consumption (a carrier colour without a yarn definition).
        /// </summary>
        public SinglePatternYarnConsumptionViewModel(ITableItemColorViewModel colorItem, YarnConsumptionValue consumption, ISinglePatternData singlePattern)
            : this(colorItem, colorItem.Description, consumption, singlePattern)
        {
        }

        /// <summary>
        /// A yarn's consumption.
        /// </summary>
        public SinglePatternYarnConsumptionViewModel(ITableItemYarnViewModel yarnItem, YarnConsumptionValue consumption, ISinglePatternData singlePattern)
            : this(yarnItem, yarnItem.Description, consumption, singlePattern)
        {
        }

        private SinglePatternYarnConsumptionViewModel(ITableItemRefBaseViewModel item, string description, YarnConsumptionValue consumption, ISinglePatternData singlePattern)
        {
            Name = item.Key.ToString();
            Description = description;
            Weight = consumption.Weight;
            Length = consumption.Length;
            SinglePattern = singlePattern;
        }

        /// <summary>The colour's or yarn's key in its table.</summary>
        public string Name { get; }

        /// <summary>The calculated weight.</summary>
        public double Weight { get; }

        /// <summary>The calculated length.</summary>
        public double Length { get; }

        /// <summary>The colour's or yarn's description.</summary>
        public string Description { get; }

        /// <summary>The pattern the consumption was calculated for.</summary>
        public ISinglePatternData SinglePattern { get; }
    }
}
