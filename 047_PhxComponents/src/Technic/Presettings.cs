/*
 * Forwards an assigned source state to a create utility taken from the dependency factory, and
 * runs its transfer and color preset searches only once a state is set.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class Presettings : IPresettings
    {
        private readonly IKACreateUtil iKaCU = DependencyInjectionFactory.GetInstance<IKACreateUtil>();
       
        private IStateDataBase srcState;
        public IStateDataBase SrcState
        {
            get { return srcState; } 
            set
            {
                srcState = value;
                iKaCU.SrcState = srcState;
                // Each assignment re-initializes work data over rows 0 to NrOfRows - 1, so 5 rows
                // gives 0..4.
                iKaCU.InitWorkData(0, srcState.NrOfRows - 1);
            }
        }

        public bool SearchPresettingTransfer(ISearchSettings iSearchSettingsT)
        {
            // Reports false without searching when no state was assigned.
            if (SrcState == null) return false;
            return iKaCU.SearchPresettingTransfer(iSearchSettingsT);
        }

        public bool SearchPresettingColor(ISearchSettings iSearchSettingsC)
        {
            if (SrcState == null) return false;
            return iKaCU.SearchPresettingColor(iSearchSettingsC);
        }
    }
}
