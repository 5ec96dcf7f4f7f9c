/*
 * Reads and writes a grading shape's start settings as XML attributes, holding them in a
 * start-configuration view model and a stitch-density view model. The constructor builds the start
 * configuration around injected start data with default doubling and inverse doubling elements.
 * Load fills that data only from attributes that are present, so absent ones keep their current
 * values. Save writes the stitch density first, then the start, row-range-mark, doubling and flag
 * attributes.
 */
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.UI.VmControls.Shape.NewGradingShape.SubControls;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    public class GksControlTypeStartBase : GksControlTypeBase
    {
        /// <summary>
        /// Backing field for the lazily created stitch-density view model.
        /// </summary>
        private GksStitchDensityViewModel gksStitchDensityViewModel;

        public GksControlTypeStartBase(ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Fresh start data from the container; the doubling and inverse doubling defaults set
            // here stay in effect until Load finds the matching attributes.
            var data = DependencyInjectionFactory.GetInstance<IStartData>();
            data.DoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultDoublingId);
            data.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(ConstantId.DefaultInverseDoublingId);
            // Configured for doubling in GKS mode, with doubling values not allowed to exceed
            // their limits, empty start entries shown and element localization off in all three
            // action selectors.
            StartConfigControlViewModel = new StartConfigRefControlViewModel(patternProjectDataViewModel, data)
            {
                IsDoublingGksMode = true,
                CanDoublingExceedValues = false,
                CanInverseDoublingExceedValues = false,
                ShowEmptyStartKnittingElementEntries = true,
                StartKnittingActionSelectorViewModel = {CanLocalizeElements = false},
                DoublingKnittingActionSelectorViewModel = {CanLocalizeElements = false},
                InverseDoublingKnittingActionSelectorViewModel = {CanLocalizeElements = false}
            };
        }

        /// <summary>
        /// Created on first read, so Load and Save can use it without a null check; setting a
        /// different instance raises a change notification.
        /// </summary>
        public GksStitchDensityViewModel GksStitchDensityViewModel { get { return gksStitchDensityViewModel ?? (gksStitchDensityViewModel = new GksStitchDensityViewModel()); } set { if (gksStitchDensityViewModel == value) return; gksStitchDensityViewModel = value; OnAutoPropertyChanged(nameof(GksStitchDensityViewModel)); } }

        public StartConfigRefControlViewModel StartConfigControlViewModel { get; }

        public override void Cleanup()
        {
            // Only the start configuration is cleaned up here; the stitch-density view model is
            // left untouched.
            StartConfigControlViewModel?.Cleanup();
        }

        public override void ChangeLanguage()
        {
            // Forwarded to the start configuration before the base class handles its own language
            // change.
            StartConfigControlViewModel?.OnLanguageChanged();
            base.ChangeLanguage();
        }

        public override void Load(XElement fromElement)
        {
            // Elements that IsMyElement rejects are ignored, leaving every current value
            // unchanged.
            if (!IsMyElement(fromElement)) return;
            GksStitchDensityViewModel.Load(fromElement);

            var startKe = fromElement.Attribute("StartKeId");
            if (startKe != null)
            {
                StartConfigControlViewModel.StartData.StartElementKeyOrId = UnionKeKeyOrId.Parse(startKe.Value);
            }

            // Row-range-mark keys are read only when a start element Id is set, one possible Key
            // attribute per mark group: with three groups, Key0, Key1 and Key2 are checked.
            var keys = new System.Collections.Generic.List<Key16>();
            if (StartConfigControlViewModel.StartData.StartElementKeyOrId.Id != System.Guid.Empty)
            {
                int i = 0;
                foreach (var rowRangeMarkGroup in StartConfigControlViewModel.StartRowRangeMarks)
                {
                    var key = "Key" + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    var attributeKey = fromElement.Attribute(key);
                    // A missing attribute is skipped without a placeholder, so later keys move up
                    // in the list.
                    if (attributeKey != null)
                    {
                        keys.Add(Key16.Parse(attributeKey.Value));
                    }
                    i++;
                }
            }
            // With no keys found, the existing StartRowRangeMarkKeys are kept rather than cleared.
            if (keys.Any())
            {
                StartConfigControlViewModel.StartData.StartRowRangeMarkKeys = keys.ToArray();
            }

            var doublingKe = fromElement.Attribute("DoublingKeId");
            if (doublingKe != null)
            {
                StartConfigControlViewModel.StartData.DoublingElementKeyOrId = UnionKeKeyOrId.Parse(doublingKe.Value);
            }

            var inverseDoublingKe = fromElement.Attribute("InverseDoublingKeId");
            if (inverseDoublingKe != null)
            {
                StartConfigControlViewModel.StartData.InverseDoublingElementKeyOrId = UnionKeKeyOrId.Parse(inverseDoublingKe.Value);
            }

            var useStartRepeatAndEndArea = fromElement.Attribute("UseStartRepeatAndEndArea");
            if (useStartRepeatAndEndArea != null)
            {
                // bool.Parse accepts only "True" or "False", ignoring case and surrounding
                // whitespace, and throws on any other text.
                StartConfigControlViewModel.StartData.UseStartRepeatAndEndArea = bool.Parse(useStartRepeatAndEndArea.Value);
            }
        }

        public override void Save(XElement toElement)
        {
            GksStitchDensityViewModel.Save(toElement);

            toElement.SetAttributeValue("StartKeId", StartConfigControlViewModel.StartData.StartElementKeyOrId);
            var rowRangeMarkGroups = StartConfigControlViewModel.StartRowRangeMarks.ToList();
            // At most four key attributes, Key0 to Key3, are written from the first four mark
            // groups; any further groups are not saved.
            if (rowRangeMarkGroups.Count > 0)
                toElement.SetAttributeValue("Key" + 0.ToString(System.Globalization.CultureInfo.InvariantCulture), rowRangeMarkGroups[0].SelectedRowRangeMark);
            if (rowRangeMarkGroups.Count > 1)
                toElement.SetAttributeValue("Key" + 1.ToString(System.Globalization.CultureInfo.InvariantCulture), rowRangeMarkGroups[1].SelectedRowRangeMark);
            if (rowRangeMarkGroups.Count > 2)
                toElement.SetAttributeValue("Key" + 2.ToString(System.Globalization.CultureInfo.InvariantCulture), rowRangeMarkGroups[2].SelectedRowRangeMark);
            if (rowRangeMarkGroups.Count > 3)
                toElement.SetAttributeValue("Key" + 3.ToString(System.Globalization.CultureInfo.InvariantCulture), rowRangeMarkGroups[3].SelectedRowRangeMark);

            // Doubling, inverse doubling and the area flag are always written, so a later Load
            // overrides the constructor defaults.
            toElement.SetAttributeValue("DoublingKeId", StartConfigControlViewModel.StartData.DoublingElementKeyOrId);
            toElement.SetAttributeValue("InverseDoublingKeId", StartConfigControlViewModel.StartData.InverseDoublingElementKeyOrId);
            toElement.SetAttributeValue("UseStartRepeatAndEndArea", StartConfigControlViewModel.StartData.UseStartRepeatAndEndArea);
        }
    }
}
