using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Technic
{
    public partial class KECheck : IKECheck
    {
    }
}
