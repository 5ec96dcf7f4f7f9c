using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Framework;
using Phx.Components.Technic;
using Dalranix.Cps.DataBasics;
using Dalranix.Cps.Diagnostics;
using Dalranix.Cps.Project.KE;
using Dalranix.Cps.UserInformation;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
    }
}
