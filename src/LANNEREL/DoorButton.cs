/*
 * A wall edge that toggles a CrushBlock door when the player hits it. Each hit opens a closed door
 * or closes an open one, and runs or freezes the connection animators to match. It also rumbles
 * the camera, plays a slide sound, animates the button and raises e_ButtonPressed. On restart, an
 * open door is closed again.
 */
using UnityEngine;
using System;

namespace LANNEREL
{
    public class DoorButton : Edge
    {
        public CrushBlock door;
        public Animator[] connectionAnimators;

        public static event Action e_ButtonPressed;

        int pushHash;

        void Start()
        {
            pushHash = Animator.StringToHash("Push");
        }
        /// <summary>
        /// Returns false, unlike the base Edge, which kills the player and returns true. With no
        /// door set, a hit still animates the button and raises the event.
        /// </summary>
        public override bool CollisionWithPlayer(Player player, Vector2 surface_normal)
        {
            if (door)
            {
                if (!door.open)
                {
                    door.Open();

                    foreach (Animator a in connectionAnimators)
                    {
                        // Speed 1 runs the connection animations while the door is open; speed 0
                        // freezes them once it is closed.
                        a.speed = 1;
                    }

                    GameCamera.instance.Rumble(.5f);
                    SoundManager.instance.PlayClip("DoorSlide");
                }

                else
                {
                    // Closing kills a player standing in the doorway, through CrushBlock.Close.
                    door.Close();

                    foreach (Animator a in connectionAnimators)
                    {
                        a.speed = 0;
                    }
                    GameCamera.instance.Rumble(.5f);
                    SoundManager.instance.PlayClip("DoorSlide");
                }
            }

            GetComponent<Animator>().SetTrigger(pushHash);
            if (e_ButtonPressed != null)
            {
                e_ButtonPressed();
            }

          

            return false;
        }
        void OnEnable()
        {
            LevelLoader.e_RestartLevel += Reset;
        }

        void OnDisable()
        {
            LevelLoader.e_RestartLevel -= Reset;
        }
        void Reset()
        {
            if (door && door.open)
            {
                door.Close();

                foreach (Animator a in connectionAnimators)
                {
                    a.speed = 0;
                }
            }
        }
    }

}
