/*
 * Sets up region bookkeeping for a pattern collection's configuration and groups configuration
 * properties into sections and groups for display. Construction reads the project data from the
 * collection view model. It builds one property-to-flag map for the collection-level configuration
 * and one for each single pattern's configuration, storing each map under a Key16. It subscribes
 * to changes in the order collection and the single-pattern collection and runs the order handler
 * once so existing items are processed. Only after all maps are built does it call
 * BuildSectionsAndGroups, which fills the section and group view-model dictionaries.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;

using System.Collections.Specialized;
using BasicControls.Extensions;
using Data;
using Data.PatternData.Config;
using Helper;
using Infrastructure;
using ViewModelFactory.PatternProject;
using ViewModelFactory.PatternProject.PatternCollection;
using ViewModelFactory.PatternProject.PatternCollection.Order;
using ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

public partial class RegionizedConfigurations : ICleanup
{
    /// <summary>
    /// Properties kept in a hash set, so membership checks are constant time and listing a value
    /// twice has no effect. Of these, 32, 33, 88 and 89 also appear in group 11 of section 4 in
    /// propertiesBySectionAndGroup. The remaining entries (8 through 25, 27 through 31, and 34) do
    /// not appear anywhere in that map.
    /// </summary>
    private readonly HashSet<ConfigurationProperties> dontShowInheritanceForList = [
        (ConfigurationProperties)32,
        (ConfigurationProperties)33,
        (ConfigurationProperties)88,
        (ConfigurationProperties)89,
        (ConfigurationProperties)31,
        (ConfigurationProperties)34,
        (ConfigurationProperties)27,
        (ConfigurationProperties)29,
        (ConfigurationProperties)28,
        (ConfigurationProperties)30,
        (ConfigurationProperties)18,
        (ConfigurationProperties)19,
        (ConfigurationProperties)20,
        (ConfigurationProperties)21,
        (ConfigurationProperties)23,
        (ConfigurationProperties)22,
        (ConfigurationProperties)25,
        (ConfigurationProperties)24,
        (ConfigurationProperties)10,
        (ConfigurationProperties)9,
        (ConfigurationProperties)8,
        (ConfigurationProperties)13,
        (ConfigurationProperties)14,
        (ConfigurationProperties)11,
        (ConfigurationProperties)12,
        (ConfigurationProperties)16,
        (ConfigurationProperties)17,
        (ConfigurationProperties)15,
    ];

    /// <summary>
    /// One map per configuration owner, keyed by Key16. Key16.Empty holds the collection-level
    /// configuration. Each single pattern's key holds the map that BuildRegionInfo produced from
    /// that pattern's Configuration. Every inner dictionary maps a property to a bool.
    /// </summary>
    private readonly Dictionary<Key16, Dictionary<ConfigurationProperties, bool>> regionizedInfoOfConfigurations = [];
    /// <summary>
    /// Starts at Key16.Empty, the same key the collection-level entry uses in
    /// regionizedInfoOfConfigurations.
    /// </summary>
    private Key16 singlePatternKey = Key16.Empty;
    /// <summary>
    /// Fixed layout of section to group to ordered property list. List order is the insertion order
    /// written here and is not numeric: for example, group 30 starts with 37 and then 36. Group
    /// SintralFunctions in section 1 has an empty list. A property can sit in more than one group.
    /// 119 appears in both group 33 and group 0 of section 5. 115 and 110 each appear in section 5
    /// (groups 18 and 20) and again together in group 32 of section 6. Code that walks this map
    /// must therefore expect the same property more than once.
    /// </summary>
    private readonly Dictionary<ConfigurationSection, Dictionary<ConfigurationGroup, List<ConfigurationProperties>>> propertiesBySectionAndGroup = new()
    {
        {
            (ConfigurationSection)1,
            new()
            {
                {
                    (ConfigurationGroup)2,
                    new()
                    {
                        (ConfigurationProperties)0,
                        (ConfigurationProperties)5,
                        (ConfigurationProperties)6,
                        (ConfigurationProperties)7
                    }
                },
                { ConfigurationGroup.SintralFunctions, new() },
                { (ConfigurationGroup)29, new() { (ConfigurationProperties)35 } },
                {
                    (ConfigurationGroup)30, new()
                    {
                        (ConfigurationProperties)37,
                        (ConfigurationProperties)36,
                        (ConfigurationProperties)38,
                        (ConfigurationProperties)39,
                        (ConfigurationProperties)40,
                        (ConfigurationProperties)41,
                        (ConfigurationProperties)42,
                        (ConfigurationProperties)43,
                        (ConfigurationProperties)44,
                        (ConfigurationProperties)45
                    }
                }
            }
        },
        {
            (ConfigurationSection)2,
            new()
            {
                { (ConfigurationGroup)4, new() { (ConfigurationProperties)46, (ConfigurationProperties)47 } },
                { (ConfigurationGroup)5, new() { (ConfigurationProperties)48, (ConfigurationProperties)49 } },
                {
                    (ConfigurationGroup)6, new()
                    {
                        (ConfigurationProperties)149,
                        (ConfigurationProperties)150,
                        (ConfigurationProperties)153,
                        (ConfigurationProperties)154,
                        (ConfigurationProperties)152,
                        (ConfigurationProperties)151,
                        (ConfigurationProperties)155,
                        (ConfigurationProperties)156
                    }
                },
                {
                    (ConfigurationGroup)7, new()
                    {
                        (ConfigurationProperties)54,
                        (ConfigurationProperties)56,
                        (ConfigurationProperties)57,
                        (ConfigurationProperties)58,
                        (ConfigurationProperties)59,
                        (ConfigurationProperties)60,
                        (ConfigurationProperties)55
                    }
                },
                { (ConfigurationGroup)25, new() { (ConfigurationProperties)61, (ConfigurationProperties)62 } }
            }
        },
        {
            (ConfigurationSection)3,
            new()
            {
                { (ConfigurationGroup)8, new() { (ConfigurationProperties)143 } },
                {
                    (ConfigurationGroup)9, new()
                    {
                        (ConfigurationProperties)144,
                        (ConfigurationProperties)145,
                        (ConfigurationProperties)146,
                        (ConfigurationProperties)147
                    }
                }
            }
        },
        {
            (ConfigurationSection)4,
            new()
            {
                {
                    (ConfigurationGroup)10, new()
                    {
                        (ConfigurationProperties)69,
                        (ConfigurationProperties)94,
                        (ConfigurationProperties)93,
                        (ConfigurationProperties)95,
                        (ConfigurationProperties)81,
                        (ConfigurationProperties)68,
                        (ConfigurationProperties)80,
                        (ConfigurationProperties)84,
                        (ConfigurationProperties)83
                    }
                },
                {
                    (ConfigurationGroup)11, new()
                    {
                        (ConfigurationProperties)85,
                        (ConfigurationProperties)67,
                        (ConfigurationProperties)70,
                        (ConfigurationProperties)73,
                        (ConfigurationProperties)74,
                        (ConfigurationProperties)32,
                        (ConfigurationProperties)33,
                        (ConfigurationProperties)90,
                        (ConfigurationProperties)86,
                        (ConfigurationProperties)87,
                        (ConfigurationProperties)88,
                        (ConfigurationProperties)89,
                        (ConfigurationProperties)71,
                        (ConfigurationProperties)72,
                        (ConfigurationProperties)91,
                        (ConfigurationProperties)92
                    }
                },
                { (ConfigurationGroup)12, new() { (ConfigurationProperties)76, (ConfigurationProperties)77 } }
            }
        },
        {
            (ConfigurationSection)5,
            new()
            {
                {
                    (ConfigurationGroup)1, new()
                    {
                        (ConfigurationProperties)1,
                        (ConfigurationProperties)2,
                        (ConfigurationProperties)3,
                        (ConfigurationProperties)4,
                        (ConfigurationProperties)52,
                        (ConfigurationProperties)53
                    }
                },
                {
                    (ConfigurationGroup)17, new()
                    {
                        (ConfigurationProperties)104,
                        (ConfigurationProperties)106,
                        (ConfigurationProperties)102,
                        (ConfigurationProperties)105
                    }
                },
                { (ConfigurationGroup)18, new() { (ConfigurationProperties)115 } },
                {
                    (ConfigurationGroup)27, new()
                    {
                        (ConfigurationProperties)116,
                        (ConfigurationProperties)117,
                        (ConfigurationProperties)118
                    }
                },
                { (ConfigurationGroup)20, new() { (ConfigurationProperties)110 } },
                { (ConfigurationGroup)13, new() { (ConfigurationProperties)78 } },
                { (ConfigurationGroup)26, new() { (ConfigurationProperties)96 } },
                {
                    (ConfigurationGroup)23, new()
                    {
                        (ConfigurationProperties)139,
                        (ConfigurationProperties)140,
                        (ConfigurationProperties)141,
                        (ConfigurationProperties)133
                    }
                },
                { (ConfigurationGroup)33, new() { (ConfigurationProperties)121, (ConfigurationProperties)119 } },
                {
                    (ConfigurationGroup)34, new()
                    {
                        (ConfigurationProperties)111,
                        (ConfigurationProperties)112,
                        (ConfigurationProperties)113,
                        (ConfigurationProperties)114
                    }
                },
                {
                    (ConfigurationGroup)0, new()
                    {
                        (ConfigurationProperties)98,
                        (ConfigurationProperties)99,
                        (ConfigurationProperties)107,
                        (ConfigurationProperties)108,
                        (ConfigurationProperties)109,
                        (ConfigurationProperties)119
                    }
                }
            }
        },
        {
            (ConfigurationSection)6,
            new()
            {
                {
                    (ConfigurationGroup)21, new()
                    {
                        (ConfigurationProperties)134,
                        (ConfigurationProperties)135,
                        (ConfigurationProperties)136
                    }
                },
                { (ConfigurationGroup)14, new() { (ConfigurationProperties)97 } },
                { (ConfigurationGroup)15, new() { (ConfigurationProperties)100, (ConfigurationProperties)101 } },
                {
                    (ConfigurationGroup)19, new()
                    {
                        (ConfigurationProperties)122,
                        (ConfigurationProperties)123,
                        (ConfigurationProperties)124,
                        (ConfigurationProperties)125,
                        (ConfigurationProperties)126,
                        (ConfigurationProperties)127,
                        (ConfigurationProperties)128,
                        (ConfigurationProperties)129,
                        (ConfigurationProperties)130,
                        (ConfigurationProperties)131,
                        (ConfigurationProperties)132
                    }
                },
                { (ConfigurationGroup)31, new() { (ConfigurationProperties)103, (ConfigurationProperties)120 } },
                { (ConfigurationGroup)22, new() { (ConfigurationProperties)137, (ConfigurationProperties)138 } },
                { (ConfigurationGroup)24, new() { (ConfigurationProperties)142 } },
                { (ConfigurationGroup)32, new() { (ConfigurationProperties)115, (ConfigurationProperties)110 } }
            }
        },
        {
            (ConfigurationSection)7,
            new()
            {
                { (ConfigurationGroup)28, new() { (ConfigurationProperties)157, (ConfigurationProperties)158 } }
            }
        }
    };
    /// <summary>
    /// One view model per section. Being a dictionary, a section key can hold only one entry, and
    /// assigning again replaces the previous view model.
    /// </summary>
    private readonly Dictionary<ConfigurationSection, ConfigurationSectionInfoViewModel> configurationSections = new();
    /// <summary>
    /// One view model per group, keyed by group alone and not by section. Each group number appears
    /// under only one section in propertiesBySectionAndGroup, so this key does not collide across
    /// sections.
    /// </summary>
    private readonly Dictionary<ConfigurationGroup, ConfigurationGroupInfoViewModel> configurationGroups = new();
    
    /// <summary>
    /// The order of steps matters. Region maps for the collection, for the orders path and for
    /// single patterns are all created before BuildSectionsAndGroups runs. Both collection
    /// subscriptions are registered before the existing items are processed.
    /// </summary>
    public RegionizedConfigurations(IPatternCollectionViewModel patternCollectionViewModel)
    {
        // Taken from the view model's PatternCollection rather than passed in separately, so the
        // project data and the view model always refer to the same collection.
        patternProjectData = patternCollectionViewModel.PatternCollection.PatternProject;
        PatternCollectionViewModel = patternCollectionViewModel;
        
        // The collection-wide configuration gets its map first, under Key16.Empty, before any
        // per-pattern entries are added.
        regionizedInfoOfConfigurations[Key16.Empty] = BuildRegionInfo(patternProjectData.PatternCollection.PatternConfiguration);
        // The handler is registered before the synthetic call below, so later changes to
        // OrderCollection go through the same method.
        PatternCollectionViewModel.OrderCollection.AddCollectionChanged(OnOrderCollectionChanged);
        // The sender is null. The event args report an Add whose changed items are the whole
        // current OrderCollection, so orders that already exist are handled exactly as if they had
        // just been added. An empty collection produces an Add with no items.
        OnOrderCollectionChanged(null,
            new(NotifyCollectionChangedAction.Add, PatternCollectionViewModel.OrderCollection));

        // The subscription is made before the loop below fills the initial entries, so later
        // additions to AllSinglePatternCollection reach OnSinglePatternCollectionChanged.
        PatternCollectionViewModel.AllSinglePatternCollection.AddCollectionChanged(OnSinglePatternCollectionChanged);
        // The loop is a one-time seeding of maps for single patterns that already exist when the
        // object is constructed.
        foreach (var doc in patternCollectionViewModel.AllSinglePatternCollection)
        {
            // An entry that already exists for a key is kept and not rebuilt. If two patterns
            // share a key, only the first one's Configuration produces the map.
            if (!regionizedInfoOfConfigurations.ContainsKey(doc.Key))
            {
                // The map is built from that pattern's own Configuration, independent of the
                // collection-level map stored under Key16.Empty.
                regionizedInfoOfConfigurations[doc.Key] = BuildRegionInfo(doc.Configuration);
            }
        }
        // Runs last, once every existing pattern and order has been processed and
        // regionizedInfoOfConfigurations holds its initial entries.
        BuildSectionsAndGroups();
    }
}
