/*
 * Keeps the level's child collectables in step with saved progress. Start gathers every child
 * Collectable, fetches the saved flags stored under this object's name, and hides the pickups
 * already taken. While the level is enabled, the static collected event marks the matching flag,
 * hides the pickup and writes the flags and value back to GameData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    /// <summary>
    /// This class holds together all the level objects
    /// that are not instantiated, unlike the player or
    /// hands.
    /// </summary>
    public class Level : MonoBehaviour
    {
        public int levelNumber;
        public List<Collectable> collectables;
        public CheckPoint checkPoint;
        public GameObject entrance;
        public GameObject exit;
        public string defaultBlockCollisionSFX;
        public AudioClip backgroundMusic;

        private bool[] collected;
        
        /// <summary>
        /// Awake runs before Start, so the name is already stripped when Start uses it as the save
        /// key; for example "Level3(Clone)" becomes "Level3".
        /// </summary>
        private void Awake()
        {
            // Remove "(clone)" from name upon
            // instantiation. Oh, Unity.
            gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
        }

        private void Start ()
        {
            collectables = new List<Collectable>(GetComponentsInChildren<Collectable>());
            collected = GameData.instance.GetCollectables(gameObject.name);
            int numCollectables = collectables.Count;

            // Saved flags are replaced by all-false ones when none exist or when their length
            // differs from the child count, because the indices would no longer line up.
            if (collected == null || collected.Length != numCollectables)
            {
                collected = new bool[numCollectables];
                for (int i = 0; i < numCollectables; i++)
                    collected[i] = false;
            }
            else
            {
                // Update level to hide
                // already-collected collectables
                for (int i = 0; i < numCollectables; i++)
                {
                    // Collectables that carry an EndLevel component stay visible even when their
                    // flag is set.
                    if (collectables[i].GetComponent<EndLevel>())
                        continue;

                    collectables[i].gameObject.SetActive(collected[i] == false);
                }
            }
        }
        
        private void OnEnable()
        {
            // Pairing this with the removal in OnDisable stops a disabled level from reacting to
            // the static event.
            Collectable.e_collected += HandleCollected;
        }
        
        private void OnDisable()
        {
            Collectable.e_collected -= HandleCollected;
        }
        
        private void HandleCollected(Collectable c)
        {
            // Other levels' collectables raise the same static event, so anything not in this
            // level's list is ignored.
            if (!collectables.Contains(c))
                return;
            
            // This index is valid for collected because both lists were built in the same child
            // order in Start.
            int index = collectables.IndexOf(c);
            collected[index] = true;
            c.gameObject.SetActive(false);
            GameData.instance.UpdateCollectables(gameObject.name, collected);
            GameData.instance.UpdateCollectableCount(c.value);
        }
    }

}
