/*
 * Defines a serializable value/collected pair and a pickup that reports player contact through a
 * static event. Collect separately hides the pickup and returns its value once.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CollectableData
{
    public int value;
    public bool collected;
    
    public CollectableData()
    { }

    public CollectableData(int value, bool collected)
    {
        this.value = value;
        this.collected = collected;
    }
}

namespace LANNEREL
{
    public class Collectable : MonoBehaviour
    {
        public bool collected = false;
        public string collectionSFX;
        
        public Level thisLevel;

        public int value = 1;

        /// <summary>
        /// Collects the provided collectible. Returns collection count earned. 
        /// </summary>
        public int Collect()
        {
            // Only the first call pays out: it hides the object and returns value, and later calls
            // return 0.
            if (!collected)
            {
                collected = true;
                gameObject.SetActive(false);
                return value;
            }
            return 0;
        }

        public static event Action<Collectable> e_collected;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                // The event carries the pickup itself; particles and the optional sound play
                // whether or not any handler is subscribed.
                if (e_collected != null)
                {
                    e_collected(this);
                }
                Particles.Instance.PlayCollectableParticles(transform.position);
                if (!string.IsNullOrEmpty(collectionSFX))
                    SoundManager.instance.PlayClip(collectionSFX);
            }
        }
    }
}
