/*
 * Sorts an item by its pick state and carries a separate Locked flag. Both properties raise change
 * notifications, and both are kept through custom serialization.
 */
using System;
using System.Linq.Expressions;
using Pritelio.Atlanta.MVVM;
using Pritelio.Mimelix.DataProviders;
using Properties = Pritelio.Mimelix.Properties;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Pritelio.Mimelix.Models
{
    [Serializable]
    public class PickCategory : BindableObject, ICategory, IHasAName, ISerializable
    {
        private const int displayOrder = 10;

        public PickCategory()
        {
            // Without an argument the state starts as Unknown; Locked stays false in the
            // non-serialization constructors until set.
            pickState = PickState.Unknown;
        }
        public PickCategory(PickState pickState)
        {
            this.pickState = pickState;
        }

        /// <summary>
        /// Deserialization constructor; it reads the same keys that GetObjectData writes, so a key
        /// renamed on only one side breaks loading of saved data.
        /// </summary>
        protected PickCategory(SerializationInfo info, StreamingContext context)
        {
            pickState = (PickState)info.GetValue("pickState", typeof (PickState));
            locked = info.GetBoolean("locked");
        }

        private bool locked;
        private PickState pickState;

        public PickState PickState
        {
            get { return pickState; }
            // Both setters raise PropertyChanged even when the new value equals the old one.
            set
            {
                pickState = value;
                RaisePropertyChanged(() => PickState);
            }
        }

        public bool Locked
        {
            get { return locked; }
            set { locked = value;
                RaisePropertyChanged(() => Locked);
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("pickState",pickState);
            info.AddValue("locked",locked);
        }

        /// <summary>
        /// Maps each pick state to its localized label; an enum value outside the three named
        /// states, such as a cast integer, throws InvalidOperationException.
        /// </summary>
        public string Name
        {
             get
            {
                switch (pickState)
                {
                    case PickState.Pick:
                        return Properties.Resources.ClipboardPick;
                    case PickState.NotPick:
                        return Properties.Resources.ClipboardNotPick;
                    case PickState.Unknown:
                        return Properties.Resources.ClipboardUnknownPick;
                    default:
                        throw new InvalidOperationException(Properties.Resources.UnknownPickState);
                }
            }
        }

        public int DisplayOrder
        {
            get { return displayOrder; }
        }

        /// <summary>
        /// Two categories match only when both are PickCategory with the same state; Locked plays
        /// no part, and null or any other category type never matches.
        /// </summary>
        public bool Matches(ICategory other)
        {
            var typedOther = other as PickCategory;
            if (typedOther == null) return false;
            return pickState == typedOther.PickState;
        }
    }
}
