/*
 * Carries one configuration change through the event aggregator: the configuration data object
 * that changed, whether its value was set for the first time or changed later, and the new
 * properties.
 */
using System.Collections.Concurrent;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Framework;

namespace Phx.Components.Data.PatternData.Config
{
    public sealed class ConfigurationDataChangedMessage : IEventAggregatorMessage
    {
        /// <summary>
        /// Internal, so only code in this assembly can publish the message. All three values are
        /// set here, and only Value can be reassigned later, and only from inside the assembly.
        /// </summary>
        internal ConfigurationDataChangedMessage(IConfigurationData configData, ChangeKind changeKind, ConfigurationProperties value)
        {
            this.Kind = changeKind;
            this.Configuration = configData;
            this.Value = value;
        }

        public enum ChangeKind
        {
            ValueSetFirstTime,
            ValueChanged
        }

        /// <summary>
        /// The corresponding change kind.
        /// </summary>
        public ChangeKind Kind { get; private set; }

        /// <summary>
        /// Corresponding Configuration data module.
        /// </summary>
        public IConfigurationData Configuration { get; private set; }

        /// <summary>
        /// The new value of the parameter.
        /// </summary>
        public ConfigurationProperties Value { get; internal set; }
    }
}
