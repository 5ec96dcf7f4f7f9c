namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using Phx.Components.Infrastructure;
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Input;
	using Phx.Translation;
	using Phx.Components.UI.BasicControls.Helpers;
	using Phx.Components.UI.BasicControls.Helpers.Attached;
	using Phx.Components.UI.BasicControls.Contracts;
	using ActiproSoftware.Windows.Controls.Ribbon.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Base ViewModel. Provides base infrastructure for view models.
	/// </summary>
	public abstract class ViewModelBase : BindingBase, IHotKeyClient, IHotkeyConfigurationViewModelBase
    {
        #region Fields

        /// <summary>
        /// Indicates whether this view model is initialized or not
        /// </summary>
        bool isInitialized;

        #endregion

        #region Init

        /// <summary>
        /// Creates a new instance of ViewModelBase class
        /// </summary>
        protected ViewModelBase()
        {
            // The handler added here is removed only in Cleanup, so each view model must be
            // cleaned up to stop receiving language changes.
            this.isInitialized = true;
            TranslationManager.LanguageChanged += OnTranslationManagerLanguageChanged;
        }
        #endregion

        #region Props

        /// <summary>
        /// Determines whether the <see cref="ViewModelBase"/> is in design mode or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the <see cref="ViewModelBase"/>  is in design mode; otherwise, <c>false</c>.
        /// </value>
        public static bool IsDesignMode
        {
            get
            {
                // Reads the registered default of IsInDesignMode rather than a value on an
                // element, so it works without any element instance.
                DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement));
                return Convert.ToBoolean(descriptor.Metadata.DefaultValue);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [resource mode].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [resource mode]; otherwise, <c>false</c>.
        /// </value>
        public bool IsDialogKeyMode
        {
            get
            {
                // ShowResource is static, so this flag is shared by every view model.
                return ResourceString.ShowResource;
            }
            set
            {
                ResourceString.ShowResource = value;
                // Only this instance re-reads its texts here, whereas the ToggleResources hotkey
                // goes through TranslationManager.
                this.OnLanguageChanged();
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public virtual void Cleanup()
        {
            EventAggregator.Unsubscribe(this);
            TranslationManager.LanguageChanged -= OnTranslationManagerLanguageChanged;
            // Cleared last, so a language event arriving after cleanup is ignored by the handler
            // below.
            this.isInitialized = false;
        }


        /// <summary>
        /// Called when user wants to open helpfile
        /// </summary>
        public virtual void ShowHelp()
        {
            this.ShowHelpCommandExecute();

        }

        /// <summary>
        /// Virtual method called whenever language is changed, enables you to refresh localized resources in view model
        /// </summary>
        public virtual void OnLanguageChanged()
        {
            // Raising the change for Translation makes bindings to it re-read their localized
            // texts.
            this.OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Handles the keyboard event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        /// <returns>bool flag indicating that key was handled</returns>
        public virtual bool HandleHotKey(KeyEventArgs e)
        {
            // Returning true marks the key as handled; actions not matched below fall through to
            // false.
            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.OpenHelp:
                    this.GetHelpTopic();
                    this.ShowHelp();
                    return true;

                case HotkeyActions.ToggleResources:
                    // Without the right, the key is reported as not handled.
                    if (AccessSecurity.IsRightGranted(SecurityRights.ToggleVisualTextResources))
                    {
                        ResourceString.ShowResource = !ResourceString.ShowResource;
                        // Flips the shared flag, then refreshes through TranslationManager rather
                        // than through this instance only.
                        TranslationManager.ForceChangeLanguage();
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Handles the keyboard event using preview key up event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        public virtual void HandlePreviewKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the keyboard event using preview key down.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        public virtual void HandlePreviewKeyDown(KeyEventArgs e)
        {
        }


		/// <summary>
		/// Shows the help command execute.
		/// </summary>
		protected virtual void ShowHelpCommandExecute()
		{
			IHelpSystem helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
			if (helpSystem == null)
			{
				// A missing IHelpSystem registration is a contract failure, not a case of no help.
				throw StandardExceptions.ContractFailure<IHelpSystem>();
			}
			// When neither this view model nor the element under the mouse yields a topic, the
			// general help opens instead.
			HelpTopicAttribute topic = this.GetHelpTopic();
			if (topic != null)
			{
				helpSystem.ShowTopic(topic.TopicId);
			}
			else
			{
				helpSystem.ShowHelp();
			}
		}
		/// <summary>
		/// Gets the help topic.
		/// </summary>
		/// <returns></returns>
		protected HelpTopicAttribute GetHelpTopic()
		{
			// A HelpTopic attribute on the view model class, including one inherited from a base
			// class, wins over anything under the mouse.
			object[] customAttributes = this.GetType().GetCustomAttributes(typeof(HelpTopicAttribute), true);
			if (customAttributes.Length == 0)
			{
				// One-slot holder for the result; it stays empty when no element yields a topic,
				// and the final check then returns null.
				customAttributes = new object[1];
				IInputElement directlyOver = Mouse.DirectlyOver;
				object topicValue = null;
				if (directlyOver != null)
				{
					// Any exception here, for example when the element under the mouse is not a
					// FrameworkElement, ends the search with no topic.
					try
					{
						topicValue = ((FrameworkElement)directlyOver).GetValue(PhoenixProperties.HelpTopicProperty);
						customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
					}
					catch
					{
						return null;
					}
				}
				// No value or NONE on the element itself: try its logical parent, then further
				// ancestors.
				if (((directlyOver != null) && (topicValue == null)) || ((topicValue != null) && (((HelpTopicId)topicValue) == HelpTopicId.NoValue)))
				{
					DependencyObject parent = ((FrameworkElement)directlyOver).Parent;
					if (parent != null)
					{
						topicValue = parent.GetValue(PhoenixProperties.HelpTopicProperty);
						customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
					}
					if (((parent != null) && (topicValue == null)) || (((HelpTopicId)topicValue) == HelpTopicId.NoValue))
					{
						// Visits at most 99 more logical ancestors and stops at the root or at the
						// first value other than NONE.
						for (int i = 0; i < 99; i++)
						{
							parent = ((FrameworkElement)parent)?.Parent;
							if (parent == null)
							{
								break;
							}
							topicValue = parent.GetValue(PhoenixProperties.HelpTopicProperty);
							if (((HelpTopicId)topicValue) != HelpTopicId.NoValue)
							{
								customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
								break;
							}
						}
					}
				}
				// Still no topic: fall back to the nearest ribbon Group, then to the first visual
				// child, then to the first visual child of each ancestor.
				if ((topicValue == null) || (((HelpTopicId)topicValue) == HelpTopicId.NoValue))
				{
					FrameworkElement ribbonGroup = VisualHelperClass.FindVisualParent((FrameworkElement)directlyOver, typeof(Group));
					// The Group's value is taken even when it is NONE; the final check discards
					// NONE.
					if (ribbonGroup != null)
					{
						topicValue = ribbonGroup.GetValue(PhoenixProperties.HelpTopicProperty);
						customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
					}
					else if ((directlyOver != null) && (VisualTreeHelper.GetChildrenCount((FrameworkElement)directlyOver) > 0))
					{
						// Only the first visual child is inspected, not the whole subtree.
						DependencyObject firstChild = VisualTreeHelper.GetChild((FrameworkElement)directlyOver, 0);
						if (firstChild != null)
						{
							topicValue = firstChild.GetValue(PhoenixProperties.HelpTopicProperty);
							customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
							if ((((HelpTopicId)topicValue) == HelpTopicId.NoValue) && (firstChild is FrameworkElement))
							{
								// When that child reports NONE, its logical parent is asked
								// instead.
								topicValue = ((FrameworkElement)firstChild).Parent?.GetValue(PhoenixProperties.HelpTopicProperty);
								if (topicValue != null)
								{
									customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
								}
							}
						}
					}
					else if (directlyOver != null)
					{
						FrameworkElement reference = (FrameworkElement)directlyOver;
						topicValue = reference.GetValue(PhoenixProperties.HelpTopicProperty);
						customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
						if (((reference != null) && (topicValue == null)) || (((HelpTopicId)topicValue) == HelpTopicId.NoValue))
						{
							// Up to 99 logical ancestors, each checked through its first visual
							// child rather than through the ancestor itself.
							for (int j = 0; j < 99; j++)
							{
								reference = (FrameworkElement)reference.Parent;
								if (reference == null)
								{
									break;
								}
								if (VisualTreeHelper.GetChildrenCount(reference) > 0)
								{
									DependencyObject firstChild = VisualTreeHelper.GetChild(reference, 0);
									if (firstChild != null)
									{
										topicValue = firstChild.GetValue(PhoenixProperties.HelpTopicProperty);
										if ((((HelpTopicId)topicValue) != HelpTopicId.NoValue) && (firstChild is FrameworkElement))
										{
											customAttributes[0] = new HelpTopicAttribute((HelpTopicId)topicValue);
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			HelpTopicAttribute attribute = customAttributes[0] as HelpTopicAttribute;
			// NONE counts as no topic, so the caller opens the general help.
			if ((attribute == null) || (attribute.TopicId == HelpTopicId.NoValue))
			{
				return null;
			}
			return attribute;
		}
		#region Event handling

		private void OnTranslationManagerLanguageChanged(object sender, EventArgs e)
        {
            // Language events are ignored once Cleanup has run.
            if (this.isInitialized)
            {
                this.OnLanguageChanged();
            }
        }
        #endregion
        #endregion
    }
}
