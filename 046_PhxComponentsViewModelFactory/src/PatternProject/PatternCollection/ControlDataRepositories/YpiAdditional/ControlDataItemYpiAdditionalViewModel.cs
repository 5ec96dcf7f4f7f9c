/*
 * Wraps one YPI control-data object so it can be shown and edited in a control-data repository.
 * Reads and writes pass straight through to the wrapped data object. The constructor derives a
 * translated display text, a short indicator text and an indicator colour from the instruction
 * kind held at that moment.
 */
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional
{
    public class ControlDataItemYpiAdditionalViewModel
        : ControlDataRepositoryItem<IControlDataYpiRw>, IControlDataItemYpiAdditionalViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataItemYpiAdditionalViewModel"/> class.
        /// </summary>
        /// <param name="controlData">The control data.</param>
        public ControlDataItemYpiAdditionalViewModel(IControlDataYpiRw controlData)
            : base(controlData)
        {
            // Language texts are set first. Both methods return early when no instruction kind is
            // set, which leaves DisplayText and the indicator untouched.
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        /// <summary>
        /// Gets a value indicating whether [YPI additional item is used].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [YPI additional item is used]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>This control data is always used.</remarks>
        public bool IsUsed => true;

        /// <summary>
        /// Gets or sets the YPI instruction.
        /// </summary>
        /// <value>
        /// The YPI instruction.
        /// </value>
        public YpiInstructionKind? YpiInstructionKind
        {
            get => ControlData.YpiInstruction;
            set
            {
                // Null is ignored, so a binding can never clear the instruction. Equal values are
                // skipped, so no change notification fires without a real change.
                if (value.HasValue && ControlData.YpiInstruction != value)
                {
                    ControlData.SetYpiInstruction(value.Value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the sort index.
        /// </summary>
        /// <value>
        /// The YPI additional item sort index.
        /// </value>
        public int SortIndex => 0;

        /// <summary>
        /// Gets or sets the YPI additional item key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public Key16? Key
        {
            get => ControlData.Key;
            set
            {
                if (value.HasValue)
                {
                    // A stored key of null always counts as different. Otherwise only the Key
                    // members of the two Key16 values are compared, and when they match the data
                    // is left untouched.
                    if (ControlData.Key == null
                        || value.Value.Key != ControlData.Key.Value.Key)
                    {
                        // The instruction is switched to Key before the key is stored, so
                        // assigning a key turns a Q, Qw or Qt item into a key item.
                        ControlData.SetYpiInstruction(Data.PatternData.State.YpiInstructionKind.Key);
                        ControlData.SetKey(value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the language dependent properties.
        /// </summary>
        protected override sealed void SetLanguageDependentProperties()
        {
            if (YpiInstructionKind == null)
            {
                return;
            }

            // Maps each instruction kind to the name of its translation resource; for example, Qt2
            // looks up YpiInstructionKind_Qt2.
            var translationText = YpiInstructionKind switch
                {
                    Data.PatternData.State.YpiInstructionKind.Key => "YpiInstructionKind_Key",
                    Data.PatternData.State.YpiInstructionKind.Q => "YpiInstructionKind_Q",
                    Data.PatternData.State.YpiInstructionKind.Qw => "YpiInstructionKind_Qw",
                    Data.PatternData.State.YpiInstructionKind.Qt1 => "YpiInstructionKind_Qt1",
                    Data.PatternData.State.YpiInstructionKind.Qt2 => "YpiInstructionKind_Qt2",
                    Data.PatternData.State.YpiInstructionKind.Qt3 => "YpiInstructionKind_Qt3",
                    _ => string.Empty
                };
            DisplayText = Translation[translationText].ToString();
        }

        /// <summary>
        /// Sets the fixed properties.
        /// </summary>
        protected override sealed void SetFixedProperties()
        {
            if (YpiInstructionKind == null)
            {
                return;
            }

            // Qt1, Qt2 and Qt3 share ColorYpiQt and differ only in their text, while Q and Qw each
            // have a colour of their own.
            switch (YpiInstructionKind)
            {
                case Data.PatternData.State.YpiInstructionKind.Key:
                    // For a key item the indicator shows the key formatted in the invariant
                    // culture, so a key of 12 shows as 12. Without a key the indicator text stays
                    // as it was, but the colour is still set to transparent.
                    if (Key != null)
                    {
                        IndicatorText = Key.Value.Key
                            .ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    IndicatorColor = Colors.Transparent;
                    break;
                case Data.PatternData.State.YpiInstructionKind.Q:
                    IndicatorText = "Q";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQ;
                    break;
                case Data.PatternData.State.YpiInstructionKind.Qw:
                    IndicatorText = "Qw";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQw;
                    break;
                case Data.PatternData.State.YpiInstructionKind.Qt1:
                    IndicatorText = "Qt1";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                    break;
                case Data.PatternData.State.YpiInstructionKind.Qt2:
                    IndicatorText = "Qt2";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                    break;
                case Data.PatternData.State.YpiInstructionKind.Qt3:
                    IndicatorText = "Qt3";
                    IndicatorColor = ApplicationSettings.DefaultColors.ColorYpiQt;
                    break;
            }
        }
    }
}
