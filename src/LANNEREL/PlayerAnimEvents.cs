/*
 * Forwards animation events from the player's animator to the Player found in this object's
 * parents.
 */
using UnityEngine;

namespace LANNEREL
{
    public class PlayerAnimEvents : MonoBehaviour
    {
        private Player player;

        private void Start()
        {
            player = GetComponentInParent<Player>();
        }

        /// <summary>
        /// Releases the player only when its state is Freeze, so a bounce ending during any other
        /// state changes nothing.
        /// </summary>
        public void BounceFinish()
        {
            // finished blocking state, handed back to now floating state
            if (player.state == Player.State.Freeze)
                player.ReleasePlayer();
        }

        public void DeathFinish()
        {
            player.EndKillSequence();
        }

        public void CelebrateEnd()
        {
            player.CelebrateEnd();
        }
    }
}
