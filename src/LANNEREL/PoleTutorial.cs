/*
 * A Pole subtype whose Start and Update do nothing.
 */
using UnityEngine;

namespace LANNEREL
{
    public class PoleTutorial : Pole
    {
        private void Start()
        {

        }

        private void Update()
        {

        }
    }
}
