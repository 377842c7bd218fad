/*
 * Base death effect that the player instantiates on death. This version ends the kill sequence at
 * once; subclasses override Sequence to play something first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace LANNEREL
{
    public class PlayerDeath : MonoBehaviour
    {
        private void Start()
        {

        }

        private void Update()
        {

        }

        /// <summary>
        /// The coroutine runs on this object, so it stops if the object is destroyed.
        /// </summary>
        public void Init(Player player)
        {
            StartCoroutine(Sequence(player));
        }

        public virtual IEnumerator Sequence(Player player)
        {
            player.EndKillSequence();

            yield break;
        }
    }
}
