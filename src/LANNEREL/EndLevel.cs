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
            if (e_worldFinished != null)
            {
                e_worldFinished(Singleton<GameData>.instance.selectedWorld);
            }

            bool success = Singleton<GameData>.instance.UnlockNextWorld();

            if (success)
            {
                
                Singleton<UI>.instance.SetTransition(true, delegate ()
                {
                    Singleton<LevelLoader>.instance.LoadFromGameData();
                    Singleton<UI>.instance.SetTransition(false);
                });
            }
            else
            {
                Singleton<UI>.instance.SetBaseState(UI.BaseState.ending);
            }
        }
    }
}
