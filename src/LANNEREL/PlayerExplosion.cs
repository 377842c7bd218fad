/*
 * Death effect that plays an explosion where the player stood, turned against the player's
 * direction. It parks the player far away, holds the camera on the spot, and after the clip's
 * length resets the player and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace LANNEREL
{
    public class PlayerExplosion : PlayerDeath
    {
        public Animator animator;
        public AnimationClip clip;

        private float duration = 1;

        private void Start()
        {

        }

        private void Update()
        {

        }

        public override IEnumerator Sequence(Player player)
        {
            transform.position = player.transform.position;
            transform.rotation = DirectionUtility.DirectionToQuaternion(DirectionUtility.Opposite(player.direction));

            if (animator)
            {
                animator.SetTrigger("play");
            }

            // Without a clip the wait stays at 1 second. With a 0.8 second clip, the camera holds
            // for 1.3 seconds and the reset comes after 0.8.
            if (clip)
            {
                duration = clip.length;
            }


            GameCamera.instance.LookAtPosition(transform.position, duration + 0.5f);
            // The player is parked far outside the level and frozen until EndKillSequence runs.
            player.transform.position = new Vector3(-1000, -1000, 0);
            player.nextState = Player.State.Freeze;

            yield return new WaitForSeconds(duration);

            player.EndKillSequence();
            Destroy(gameObject);

            yield break;
        }
    }
}
