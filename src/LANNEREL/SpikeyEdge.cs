/*
 * An edge that kills the player on contact and returns true, like the base Edge.
 */
using UnityEngine;

namespace LANNEREL
{
    public class SpikeyEdge : Edge
    {

        public override bool CollisionWithPlayer(Player player, Vector2 surface_normal)
        {
            player.Kill();
            return true;
        }
    }
}
