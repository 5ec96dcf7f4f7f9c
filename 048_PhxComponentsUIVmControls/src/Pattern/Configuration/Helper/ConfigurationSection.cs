/*
 * Lists configuration sections with implicit values, so Undefined is 0 and the default value.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Helper
{
    public enum ConfigurationSection
    {
        Undefined,

        Sintral,
        
        KnittingArea,
        
        Jacquard,
        
        CombClamp,
        
        YarnCarrier,
        
        Further,

        Form,

        Shape,

        Machine
    }
}
