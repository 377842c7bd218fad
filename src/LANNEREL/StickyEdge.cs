/*
 * An edge that holds the player. A hit sets the player's next state to StickingToWall, parents the
 * player to the edge and keeps them there until their state changes. IsActive reports true while a
 * player is held, and OnDestroy detaches a held player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class StickyEdge : Edge, IActivator
    {
        Player _player;
        public override bool CollisionWithPlayer(Player player, Vector2 surface_normal)
        {
            player.nextState = Player.State.StickingToWall;
            StartCoroutine(PlayerStickRoutine(player));


            return true;

        }

        IEnumerator PlayerStickRoutine(Player player)
        {
            _player = player;
            _player.transform.SetParent(transform);
            SoundManager.instance.PlayClip("Sticky");
            // After one frame, the player is placed on the edge's origin and turned to face RIGHT
            // in the edge's local frame.
            yield return null;
            _player.transform.localPosition = Vector3.zero;
            _player.transform.localRotation = DirectionUtility.DirectionToQuaternion(Direction.RIGHT);

            yield return new WaitUntil(() => player.state != Player.State.StickingToWall);

            _player.transform.SetParent(null);
            _player = null;
        }

        void OnDestroy()
        {
            if (_player)
            {
                // Detaching keeps the player from being destroyed along with its parent.
                _player.transform.SetParent(null);
                _player = null;
            }
        }

        public bool IsActive()
        {
            return (_player != null);
        }
    }
}
