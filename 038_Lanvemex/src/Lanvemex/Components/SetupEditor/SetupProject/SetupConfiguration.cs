/*
 * Holds four editable text settings of a setup project and reports each real change in three ways.
 * Every setter compares the new value with the stored one and returns without side effects when
 * they are equal, so repeated assignments raise nothing. On a change it first marks the owning
 * SetupProjectData as modified, then raises Changed with the enum member naming the property, and
 * finally raises the property-change notification for bindings. Because of that order, Changed
 * subscribers already see the parent marked modified.
 */
using System;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject
{
    public class SetupConfiguration : BindingBase
    {
        private string comment;
        private string gauge;
        private string needleHookGauge;
        private string couplingWidth;

        /// <summary>
        /// The owner passed in at construction; SetModified forwards to it, so a null owner makes
        /// the first real property change throw.
        /// </summary>
        private readonly SetupProjectData modifyParent;
        /// <summary>
        /// Changed keeps its handlers here; the add and remove accessors only forward to Add and
        /// Remove, and FireChangedEvent raises through it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        public SetupConfiguration(SetupProjectData modifyParent)
            {
            this.modifyParent = modifyParent;
            }

        public event EventHandler<EventArgs<SetupConfigurationProperties>> Changed
            {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
            }

        public string Comment
            {
            get { return this.comment; }
            set
                {
                // Strings compare by value, so assigning equal text, or null over null, skips the
                // modified flag and both notifications.
                if (this.comment != value)
                    {
                    this.comment = value;
                    SetModified();
                    FireChangedEvent(SetupConfigurationProperties.Comment);
                    OnAutoPropertyChanged(nameof(Comment));
                    }
                }
            }

        public string Gauge
            {
            get { return this.gauge; }
            set
                {
                if (this.gauge != value)
                    {
                    this.gauge = value;
                    SetModified();
                    FireChangedEvent(SetupConfigurationProperties.Gauge);
                    OnAutoPropertyChanged(nameof(Gauge));
                    }
                }
            }

        public string NeedleHookGauge
            {
            get { return this.needleHookGauge; }
            set
                {
                if (this.needleHookGauge != value)
                    {
                    this.needleHookGauge = value;
                    SetModified();
                    FireChangedEvent(SetupConfigurationProperties.NeedleHookGauge);
                    OnAutoPropertyChanged(nameof(NeedleHookGauge));
                    }
                }
            }

        public string CouplingWidth
            {
            get { return this.couplingWidth; }
            set
                {
                if (this.couplingWidth != value)
                    {
                    this.couplingWidth = value;
                    SetModified();
                    FireChangedEvent(SetupConfigurationProperties.CouplingWidth);
                    OnAutoPropertyChanged(nameof(CouplingWidth));
                    }
                }
            }

        private void FireChangedEvent(SetupConfigurationProperties property)
            {
            this.changedEvent.FireEvent(this, new EventArgs<SetupConfigurationProperties>(property));
            }

        /// <summary>
        /// Lets other code in the assembly mark the owning project modified without changing any of
        /// these properties.
        /// </summary>
        internal void SetModified()
            {
            this.modifyParent.SetModified();
            }
        }
}
