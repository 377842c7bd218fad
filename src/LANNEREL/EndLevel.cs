/*
 * End-of-world goal. Touching it hides its sprite and starts the player's celebration. When the
 * celebration finishes, the next world is unlocked and loaded, or the ending screen is shown after
 * the last world. A level restart makes the sprite visible again.
 */
using System;
using UnityEngine;

namespace LANNEREL
{
    public class EndLevel : MonoBehaviour
    {
        void OnEnable()
        {
            LevelLoader.e_RestartLevel += HandleReset;
        }

        void OnDisable()
        {
            LevelLoader.e_RestartLevel -= HandleReset;
        }

        void HandleReset()
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (col.CompareTag("Player"))
            {
                Player p = col.GetComponent<Player>();
                p.Celebrate(HandleCelebrateEnd);

                GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        public static event Action<WorldDefinition> e_worldFinished;

        void HandleCelebrateEnd()
        {
            // Raised before UnlockNextWorld so subscribers still receive the world just finished
            // rather than the next one.
            if (e_worldFinished != null)
            {
                e_worldFinished(GameData.instance.selectedWorld);
            }

            bool success = GameData.instance.UnlockNextWorld();

            if (success)
            {
                
                // Loading runs in the transition's callback, and the transition is turned off
                // right after it.
                UI.instance.SetTransition(true, delegate ()
                {
                    LevelLoader.instance.LoadFromGameData();
                    UI.instance.SetTransition(false);
                });
            }
            else
            {
                UI.instance.SetBaseState(UI.BaseState.ending);
            }
        }
    }
}
