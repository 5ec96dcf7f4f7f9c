/*
 * Models one needle-action entry of a repository, holding a front and a rear needle-action id, a
 * name, a sort position and visibility flags. It is built either from a telegram, which Init
 * parses into inherited and local fields, or from a bare id. Every change goes through the
 * provider: the setter builds a ChangeIndex telegram, blocks until ExecuteSingle finishes, and
 * updates local state only when the response is 0, so the object only ever holds values the
 * provider accepted. Front and rear changes raise Changed, while a name change is rebroadcast as
 * the accepted command. The thumbnail is fetched from the provider on first use and cached.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using RepositoryItemProperties = Phx.Components.Data.RepositoryItemProperties;

namespace Phx.Components.Data
{
    /// <summary>
    /// A needle action element of the <see cref="Repository"/>
    /// </summary>
    internal class RepositoryNeedleAction : RepositoryItemBase, IRepositoryNeedleAction
    {

        /// <summary>
        /// Backing store for the Changed event; FireChangedEvent is the only place in this class
        /// that raises it.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Cache for Thumbnail, null until the provider first returns an image.
        /// </summary>
        private ImageSource thumbnail;
        /// <summary>
        /// Holds the value last parsed from a telegram, set internally or confirmed by the
        /// provider; SetFrontNeedleAction compares against it to skip requests that would change
        /// nothing.
        /// </summary>
        private Data.PatternData.State.NeedleActionId frontNeedleAction;
        private Data.PatternData.State.NeedleActionId rearNeedleAction;

        #region - Constructors -

        /// <summary>
        /// Fills the item from the telegram through Init; if the telegram's repository type is not
        /// NeedleAction, every field keeps its default. The return value of Init is not used here.
        /// </summary>
        internal RepositoryNeedleAction(Repository.Telegram telegram, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.NeedleAction, kind)
        {
            Provider = provider;
            Init(telegram);
        }

        /// <summary>
        /// Creates an item that knows only its id; the needle actions and the name stay at their
        /// defaults until set or filled otherwise.
        /// </summary>
        internal RepositoryNeedleAction(Guid needleActionId, RepositoryProvider provider, RepositoryKind kind)
            : base(RepositoryItemType.NeedleAction, kind)
        {
            Provider = provider;
            this.itemId = needleActionId;
        }
        #endregion

        #region - Events -
        /// <summary>
        /// Raised only after the provider confirms a front or rear change, with the changed
        /// property in the arguments; SetName does not raise it.
        /// </summary>
        public event EventHandler<EventArgs<RepositoryNeedleActionProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }
        #endregion

        #region - Properties -

        /// <summary>
        /// Gets the Position of Front Needle-Action.
        /// </summary>
        public Data.PatternData.State.NeedleActionId FrontNeedleAction
        {
            get
            {
                return this.frontNeedleAction;
            }
            // Changes the local value directly, with no telegram to the provider and no Changed
            // event.
            internal set
            {
                this.frontNeedleAction = value;
            }
        }

        /// <summary>
        /// Changes the Position of Front Needle-Action.
        /// </summary>
        /// <param name="needleAction">The new Position of Front Needle-Action.</param>
        /// <returns>The result of the function.</returns>
        public RepositoryProviderResult SetFrontNeedleAction(Data.PatternData.State.NeedleActionId needleAction)
        {
            // An equal value returns Ok at once without contacting the provider.
            if (this.frontNeedleAction != needleAction)
            {
                // The telegram carries only the item id and the new front value, keyed by the
                // property names, and gets a fresh Guid of its own.
                var task = this.Provider.ExecuteSingle(this.RepositoryKind, new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid()) { { RepositoryNeedleActionProperties.ItemId, this.itemId.ToString() }, { RepositoryNeedleActionProperties.FrontNeedleAction, needleAction.ToString() } });
                // Blocks the calling thread until the provider answers, so the method is
                // synchronous for its callers.
                task.Wait();
                var result = task.Result;

                // A telegram without any response is treated as Error and leaves the local value
                // unchanged.
                if (result.Response.HasValue)
                {
                    // Response 0 means accepted; only then is the field updated and Changed fired,
                    // so a rejected request keeps the old value.
                    if (result.Response == 0)
                    {
                        this.frontNeedleAction = needleAction;

                        this.FireChangedEvent(RepositoryNeedleActionProperties.FrontNeedleAction);

                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        ErrorReason reason;
                        // Only a Reason that parses to AccessDenied is reported as such; any
                        // other, missing or unparsable reason becomes Error.
                        if (Enum.TryParse(result[ErrorParameter.Reason], out reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }
            else
            {
                return RepositoryProviderResult.Ok;
            }
        }


        /// <summary>
        /// Gets the Position of Rear Needle-Action.
        /// </summary>
        public Data.PatternData.State.NeedleActionId RearNeedleAction
        {
            get
            {
                return this.rearNeedleAction;
            }
            internal set
            {
                this.rearNeedleAction = value;
            }
        }

        /// <summary>
        /// Changes the Position of Rear Needle-Action.
        /// </summary>
        /// <param name="needleAction">The new Position of Rear Needle-Action.</param>
        /// <returns>The result of the function.</returns>
        public RepositoryProviderResult SetRearNeedleAction(Data.PatternData.State.NeedleActionId needleAction)
        {
            // Same sequence and result mapping as SetFrontNeedleAction, applied to the rear value
            // and the RearNeedleAction key.
            if (this.rearNeedleAction != needleAction)
            {
                var task = this.Provider.ExecuteSingle(this.RepositoryKind, new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid()) { { RepositoryNeedleActionProperties.ItemId, this.itemId.ToString() }, { RepositoryNeedleActionProperties.RearNeedleAction, needleAction.ToString() } });
                task.Wait();
                var result = task.Result;

                if (result.Response.HasValue)
                {
                    if (result.Response == 0)
                    {
                        this.rearNeedleAction = needleAction;

                        this.FireChangedEvent(RepositoryNeedleActionProperties.RearNeedleAction);

                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        ErrorReason reason;
                        if (Enum.TryParse(result[ErrorParameter.Reason], out reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }
            else
            {
                return RepositoryProviderResult.Ok;
            }
        }

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <returns>The image to display.</returns>
        public ImageSource Thumbnail
        {
            get
            {
                // The provider is asked only while the cache is null, so if it returns null the
                // next read asks again.
                return this.thumbnail ?? (this.thumbnail = this.Provider.GetNeedleActionThumbNail(this));
            }
        }

        /// <summary>
        /// Changes the name a repository element.
        /// </summary>
        /// <param name="value">Indicates the new name.</param>
        /// <returns>Returns the operation state.</returns>
        public override RepositoryProviderResult SetName(string value)
        {
            // Firmware and read-only items are refused before any validation or provider call.
            if (this.IsFirmware || this.IsReadOnly)
            {
                return RepositoryProviderResult.AccessDenied;
            }

            // Null or empty names give InvalidName; a name of only spaces passes this check.
            if (string.IsNullOrEmpty(value))
            {
                return RepositoryProviderResult.InvalidName;
            }

            // An unchanged name returns Ok without contacting the provider or checking for
            // duplicates.
            if (this.name != value)
            {
                //check whether the new name does not exist yet
                if (Directory.Items.Any(item => item.ItemId != this.itemId && item.Name == value))
                {
                    // The check skips this item by id and uses string equality, so it is
                    // case-sensitive: "Tuck" and "tuck" are not counted as duplicates.
                    return RepositoryProviderResult.DuplicateName;
                }

                // The command is kept in a variable because the same telegram is broadcast again
                // once the provider accepts it.
                var command = new Repository.Telegram(TelegramCommand.ChangeIndex, Guid.NewGuid()) { { CommandParameter.ItemId, this.itemId.ToString() }, { RepositoryItemProperties.Name, value } };

                var task = this.Provider.ExecuteSingle(this.RepositoryKind, command);
                task.Wait();
                var result = task.Result;

                if (result.Response.HasValue)
                {
                    if (result.Response == 0)
                    {
                        this.name = value;

                        // Other listeners learn of the new name through this broadcast of the
                        // accepted command; Changed is not fired for names.
                        SendBroadcast(command, this.RepositoryItemType);

                        return RepositoryProviderResult.Ok;
                    }
                    else
                    {
                        ErrorReason reason;
                        if (Enum.TryParse(result[ErrorParameter.Reason], out reason) && reason == ErrorReason.AccessDenied)
                        {
                            return RepositoryProviderResult.AccessDenied;
                        }

                        return RepositoryProviderResult.Error;
                    }
                }
                else
                {
                    return RepositoryProviderResult.Error;
                }
            }
            else
            {
                return RepositoryProviderResult.Ok;
            }
        }

        #endregion

        #region - Internal Methods -

        /// <summary>
        /// Parses fields only when the telegram's RepositoryType is NeedleAction, walking every
        /// RepositoryNeedleActionProperties value and handling those present as non-null entries.
        /// Several cases pass the field itself to TryParse, so a malformed value resets that field
        /// to its default instead of keeping the old one.
        /// </summary>
        internal sealed override bool Init(Repository.Telegram telegram)
        {
            RepositoryItemType itemType;

            if (Enum.TryParse(telegram[RepositoryItemProperties.RepositoryType], out itemType) && itemType == RepositoryItemType.NeedleAction)
            {
                foreach (RepositoryNeedleActionProperties entry in Enum.GetValues(typeof(RepositoryNeedleActionProperties)))
                {
                    if (telegram[entry] != null)
                    {
                        switch (entry)
                        {
                            case RepositoryNeedleActionProperties.ItemId:
                                // On a malformed id TryParse leaves Guid.Empty in the field.
                                Guid.TryParse(telegram[RepositoryNeedleActionProperties.ItemId], out this.itemId);
                                break;

                            case RepositoryNeedleActionProperties.ParentId:
                                Guid.TryParse(telegram[RepositoryNeedleActionProperties.ParentId], out this.parentId);
                                break;

                            case RepositoryNeedleActionProperties.RecycleSourceId:
                                {
                                    Guid recycleSourceId;

                                    // The recycle source is overwritten only by a non-empty, valid
                                    // Guid; otherwise any earlier value remains.
                                    if (!string.IsNullOrEmpty(telegram[RepositoryNeedleActionProperties.RecycleSourceId]) && Guid.TryParse(telegram[RepositoryNeedleActionProperties.RecycleSourceId], out recycleSourceId))
                                    {
                                        this.recycleSourceId = recycleSourceId;
                                    }
                                    break;
                                }

                            case RepositoryNeedleActionProperties.Name:
                                this.name = telegram[RepositoryModuleProperties.Name];
                                break;

                            case RepositoryNeedleActionProperties.FrontNeedleAction:
                                // A value that is not an enum member name or number leaves the
                                // field at its default value.
                                Enum.TryParse(telegram[RepositoryNeedleActionProperties.FrontNeedleAction], out this.frontNeedleAction);
                                break;

                            case RepositoryNeedleActionProperties.RearNeedleAction:
                                Enum.TryParse(telegram[RepositoryNeedleActionProperties.RearNeedleAction], out this.rearNeedleAction);
                                break;

                            case RepositoryNeedleActionProperties.SortDescription:
                                uint sortPosition;
                                // The sort position is kept only when it parses as an unsigned
                                // integer; "-1" or "12a" leave the previous value.
                                if (uint.TryParse(telegram[RepositoryNeedleActionProperties.SortDescription], out sortPosition))
                                {
                                    this.sortDescription = sortPosition;
                                }
                                break;

                            case RepositoryNeedleActionProperties.IsHiddenCps:
                                // The flag starts at false, so a missing or unparsable value such
                                // as "yes" stores false; bool.TryParse accepts "True" or "false"
                                // regardless of case.
                                var hiddenCps = false;
                                bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCps], out hiddenCps);
                                this.IsHiddenCps = hiddenCps;
                                break;

                            case RepositoryNeedleActionProperties.IsHiddenCpsDesign:
                                var hiddenCpsDesign = false;
                                bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsDesign], out hiddenCpsDesign);
                                this.IsHiddenCpsDesign = hiddenCpsDesign;
                                break;

                            case RepositoryNeedleActionProperties.IsHiddenCpsLite:
                                var hiddenCpsLite = false;
                                bool.TryParse(telegram[RepositoryModuleProperties.IsHiddenCpsLite], out hiddenCpsLite);
                                this.IsHiddenCpsLite = hiddenCpsLite;
                                break;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Raises Changed with this item as sender and the given property wrapped in the arguments;
        /// both setters call it only after the provider accepts the change.
        /// </summary>
        private void FireChangedEvent(RepositoryNeedleActionProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<RepositoryNeedleActionProperties>(property));
        }
    }
}
