// Stand-in for the two view controls over the native fabric view renderer that no file implements:
// the single pattern overview of the colour combination detail (IOverviewFabricView) and the
// stitch notation view of a document window (IStitchNotationView). The views host them as WPF
// elements; each is an element that shows nothing. The overview renders nothing (a transparent
// bitmap of the asked size); the stitch notation view keeps the zoom and scroll values it is given
// and gives them back, and answers "nothing there" to position queries (no stitch under the mouse,
// no stitch shown).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Views
{
    internal class OverviewFabricViewStandIn : FrameworkElement, IOverviewFabricView
    {
        public void Init(ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
        }

        public void UseColorCombination(List<Tuple<Key16, YarnKey>> colorCombinationItems)
        {
        }

        public void UpdateSinglePatternData(ISinglePatternStateDataBase stateData, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
        }

        public WriteableBitmap RenderToBitmap(int width, int height, List<Tuple<Key16, YarnKey>> colorCombinationItems) => new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);

        public void SuspendView()
        {
        }

        public void ContinueView()
        {
        }

        public void Cleanup()
        {
        }

        public void Dispose()
        {
        }
    }

    internal class StitchNotationViewStandIn : FrameworkElement, IStitchNotationView
    {
        private readonly Dictionary<StitchNotationPropertyType, object> values = new Dictionary<StitchNotationPropertyType, object>();

        public void Init(ISinglePatternStateDataBase singlePatternStateDataBase)
        {
        }

        public IDictionary<StitchNotationPropertyType, object> GetValues(IDictionary<StitchNotationPropertyType, object> propertytValuesDictionary)
        {
            foreach (KeyValuePair<StitchNotationPropertyType, object> value in values)
                propertytValuesDictionary[value.Key] = value.Value;
            return propertytValuesDictionary;
        }

        public void SetValues(IDictionary<StitchNotationPropertyType, object> propertytValuesDictionary)
        {
            foreach (KeyValuePair<StitchNotationPropertyType, object> value in propertytValuesDictionary)
                values[value.Key] = value.Value;
        }

        public void CenterView(uint rowId, int needleIndex)
        {
        }

        public void SyncMousePosition(int columnIndex, uint rowId)
        {
        }

        public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            columnIndex = 0;
            rowId = 0u;
            return false;
        }

        public bool IsPositionVisible(uint rowId, int needleIndex) => false;

        public bool HandleHotKey(KeyEventArgs e) => false;

        public void HandlePreviewKeyUp(KeyEventArgs e)
        {
        }

        public void HandlePreviewKeyDown(KeyEventArgs e)
        {
        }

        public void Cleanup()
        {
        }
    }
}
