using System.Linq;
using System.Text;

namespace SimpleSignals.Interlocking
{
    /// <summary>
    /// Represents one item in the flank protection list of switches.
    /// A lock may have 0-N such items.
    /// </summary>
    public class FlankItem
    {
        // PRIVATE FIELDS -----------

        private Switch item;
        /// <summary>
        /// A wish is a preferred position rather than a hard requirement, and it is replaced for
        /// the duration of a route. A liberal wish is not replaced.
        /// </summary>
        private bool wish;
        private Switch.State requiredState;
        private bool liberalWish;

        // CONSTRUCTION -------------
        
        public FlankItem( Switch item, Switch.State requiredState, bool isWish, bool isLiberalWish )
        {
            this.item                   = item;
            this.requiredState          = requiredState;
            this.Wish                   = isWish;
            this.LiberalWish            = isLiberalWish;
        }

        /// <summary>
        /// Parameterless constructor. Item has to be set before Show, Hide or ToString is called.
        /// </summary>
        public FlankItem()
        {
        }

        // DESTRUCTION --------------

        ~FlankItem()
        {
            item = null;
        }

        // PROPERTIES ---------------

        /// <summary>
        /// Gets or sets wether this item is a wish item or not.
        /// Wish items are turned to the required positions unless a wish has higher prescendense.
        /// A wish is simply replaced for the duration of a route.
        /// </summary>
        public bool Wish
        {
            get
            {
                return wish;
            }
            set
            {
                wish = value;
            }
        }

        /// <summary>
        /// Gets or sets wether this item is a liberal wish or not.
        /// Liberal wishes are turned to the required positions unless a wish has higher prescendense.
        /// A liberal wish is not replaced for the duration of a route.
        /// </summary>
        public bool LiberalWish
        {
            get
            {
                return liberalWish;
            }
            set
            {
                liberalWish = value;
            }
        }

        /// <summary>
        /// Gets or sets the switch this item references.
        /// </summary>
        public Switch Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        /// <summary>
        /// Gets or sets the position that this switch has to be in, in order for the lock referenced for this item, can be unlocked.
        /// </summary>
        public Switch.State RequiredState
        {
            get
            {
                return requiredState;
            }
            set
            {
                requiredState = value;
            }
        }

        // PUBLIC METHODS -----------

        /// <summary>
        /// Locks down the referenced switch/points in the required state, together with any coupled switch/points.
        /// </summary>
        public void Show()
        {
            // Unlock first so the state can be changed. The item is locked again only after it and
            // any coupled switch have been set.
            item.Locked            = false;

            // this is important, because the two points may not be set up for the same timing and could otherwise cause a deadlock
            item.SuppressSound = true;
            // Sound stays suppressed for the whole of the change to both points, so the two do not
            // animate out of step.
            item.SwitchState = RequiredState;
            
            if (item.CoupledWith != null)
            {
                item.CoupledWith.SuppressSound = true;
                // A coupled switch is always set to the same required state as the item.
                item.CoupledWith.SwitchState = RequiredState;
                item.CoupledWith.SuppressSound = false;
                
                item.CoupledWith.Locked = true;
            }

            item.SuppressSound = false;
            
            // Show always ends with the item locked, and the coupled switch locked too when one
            // exists.
            item.Locked = true;
        }

        /// <summary>
        /// Lowers/removes the protection from the referenced switch/points.
        /// </summary>
        public void Hide()
        {
            // Unlocks both points without changing their position.
            item.Locked = false;
            if (item.CoupledWith != null)
            {
                item.CoupledWith.Locked = false;
            }
        }

        // OVERLOADS ----------------

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Sw ");
            sb.Append(Item.Description);
            sb.Append(" in ");
            // Only the first letter of the state name is used, e.g. "Sw 12 in R".
            sb.Append(requiredState.ToString().Substring(0, 1));

            if (Wish)
            {
                sb.Append(" {Wish} ");
            }

            if ( LiberalWish )
            {
                sb.Append(" {Liberal Wish} ");
            }

            return sb.ToString();

        }

    }
}
