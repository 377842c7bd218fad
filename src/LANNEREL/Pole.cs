/*
 * Records whether the player holds this pole, reported through IActivator.IsActive, and passes
 * hold and release directions to an optional sprite swapper on the same object. The methods are
 * virtual so subclasses can override them.
 */
using UnityEngine;

namespace LANNEREL
{
    public class Pole : MonoBehaviour, IActivator
    {
        PoleSpriteSwap swap;
        bool playerHolding;

        private void Start()
        {
            swap = GetComponent<PoleSpriteSwap>();
        }

        public virtual void PlayerHold(Player player)
        {
            playerHolding = true;
        }

        public virtual void PlayerLetGo(Player player)
        {
            if (swap)
            {
                swap.LetGo();
            }

            playerHolding = false;
        }

        /// <summary>
        /// Called during a swing as the exit direction changes, so the sprite can show the
        /// direction the player would leave in.
        /// </summary>
        public virtual void PlayerHolding(Player player, Direction d)
        {
            if (swap)
            {
                swap.SetDirection(d);
            }
        }

        public bool IsActive()
        {
            return playerHolding;
        }
    }
}
