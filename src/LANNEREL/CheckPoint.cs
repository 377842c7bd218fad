/*
 * Checkpoint trigger that pulls the player to its centre, pauses input and announces the arrival.
 * On entry a coroutine waits for the player to settle, snaps them into place facing the
 * checkpoint's direction, and raises e_playerEntered with the unlocked state. While the checkpoint
 * is locked, input stays held until waitingForPlayer is cleared elsewhere. The unlocked state
 * comes from saved progress for the parent level and is mirrored on the Animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class CheckPoint : MonoBehaviour
    {
        public Direction direction;
        public int number;
        public int unlockCost;
        public Level thisLevel;

        private bool unlocked;
        private Animator animator;
        private static int numCheckPoints = 0;

        public static event Action<CheckPoint, bool> e_playerEntered;
        
        public bool waitingForPlayer;

        // Use this for initialization

        void Start()
        {
            thisLevel = GetComponentInParent<Level>();
            animator = GetComponentInChildren<Animator>();

            // The animator must be fetched before this call because SetUnlocked writes to it.
            SetUnlocked(GameData.instance.IsLevelUnlocked(thisLevel));

            numCheckPoints++;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                Player p = other.gameObject.GetComponent<Player>();
                StartCoroutine(PlayerEnter(p));
            }
        }

        IEnumerator PlayerEnter(Player player)
        {
            GameInput.Instance.PauseInput();
            GameInput.Instance.ClearInput(false);

            float distance = Vector3.Distance(transform.position, player.transform.position);
            float lastDistance = distance;
            // Waits for the player to reach the centre, giving up if they are more than 2 units
            // away or start moving away, e.g. distances 0.5 then 0.6 end the wait.
            while (distance > 0.01f)
            {
                yield return null;
                lastDistance = distance;
                distance = Vector3.Distance(transform.position, player.transform.position);

                if( distance > 2 || distance > lastDistance)
                {
                    break;
                }
            }


            SetPlayerPos(player);
            yield return new WaitForSeconds(0.4f);

            if(e_playerEntered != null)
            {
                e_playerEntered(this, unlocked);
            }

            // Unlocked checkpoints go straight to unpausing; locked ones resume input only after
            // waitingForPlayer becomes false.
            if (!unlocked)
            {
                
                waitingForPlayer = true;
                yield return new WaitUntil(()=> !waitingForPlayer);
            }

            GameInput.Instance.UnPauseInput();
        }

        public void SetPlayerPos(Player player)
        {
            player.SetDirection(direction);
            player.transform.position = transform.position;
            player.speed = player.SPEED_MAX;
            player.nextState = Player.State.WaitingForInput;
            player.ResetAnimator();
        }
        
        public int GetValue()
        {
            WorldDefinition world = GameData.instance.selectedWorld;
            // The first two levels of world 0 cost 5; every other level uses the configured
            // checkpoint cost.
            if (world.GetWorldIndex() == 0 && world.GetLevelIndex(thisLevel.gameObject.name) < 2)
            {
                return 5;
            }
            else
            {
                return RemoteConfig.instance.GetCheckpointCost();
            }
        }

        public void SetUnlocked(bool b)
        {
            unlocked = b;
            animator.SetBool("Active", b);
        }
    }
}
