/*
 * Makes a block that breaks on its first collision. After the normal bounce it starts the crumble
 * animation, disables its collider, rumbles the camera and raises e_Crumble. A level restart
 * clears the animation flag and re-enables the collider.
 */
using System;
using UnityEngine;

namespace LANNEREL
{
    public class CrumblingBlock : Block
    {
       

        Animator animator;
        int crumbleHash;

        Collider2D _collider;
        private void Start()
        {
            animator = GetComponent<Animator>();
            _collider = GetComponent<Collider2D>();
            crumbleHash = Animator.StringToHash("Crumble");

        }
        /// <summary>
        /// Runs for any collider; only the bounce inside the base call is limited to the player.
        /// </summary>
        protected override void OnCollisionEnter2D(Collision2D other)
        {
            base.OnCollisionEnter2D(other);
            animator.SetBool(crumbleHash, true);
            _collider.enabled = false;
            GameCamera.instance.Rumble();
            if (e_Crumble != null)
            {
                e_Crumble();
            }
        }
        public static event Action e_Crumble;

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
            // The null checks cover a restart that arrives before Start has cached the components.
            if (animator)
                animator.SetBool(crumbleHash, false);
            if (_collider)
                _collider.enabled = true;

        }
    }

}
