/*
 * Turns a block into a barrel that catches the player and sends them out in a new direction. The
 * player is let in only when arriving against the current instruction's direction; any other
 * heading bounces off. PlayerEnter pulls the player to the centre and freezes input. It then
 * advances the instruction, waits for the attached RotatingBlock to turn, sends the player out in
 * the new direction, and releases them once they leave WaitingForInput. A level restart resets the
 * index and the orientation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class BarrelBlock : Block
    {
        /// <summary>
        /// Cycled in order; each entry is both the way the barrel faces and the way the player is
        /// sent out after entering.
        /// </summary>
        public Direction[] moveInstructions;
        RotatingBlock rotatingBlock;

        int currentInstruction;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                Player player = other.gameObject.GetComponentInParent<Player>();

                // Example: a player moving opposite to moveInstructions[currentInstruction] gets
                // an oppositeDirection equal to it and is let in; any other heading is bounced
                // back along oppositeDirection.
                Direction oppositeDirection = DirectionUtility.Opposite(player.direction);
                if (oppositeDirection == moveInstructions[currentInstruction])
                {
                    StartCoroutine(PlayerEnter(player));
                }
                else
                {
                    Vector2 unitDirection = DirectionUtility.DirectionToVector(oppositeDirection);
                    player.HitWall(unitDirection);
                }

            }
        }

        IEnumerator PlayerEnter(Player player)
        {
            float distance = Vector3.Distance(transform.position, player.transform.position);
            float lastDistance = distance;

            // Waits while physics carries the player toward the centre, but stops early if the
            // player is over 2 units away or starts moving away.
            while (distance > .01f)
            {
                yield return null;
                lastDistance = distance;
                distance = Vector3.Distance(transform.position, player.transform.position);

                if (distance > 2f || distance > lastDistance)
                {
                    break;
                }
            }




            GameInput.Instance.PauseInput();

            // Snaps the player to the centre and parents it so it turns together with the barrel.
            player.transform.position = transform.position;
            player.speed = player.SPEED_MAX;
            player.nextState = Player.State.WaitingForInput;

            player.transform.SetParent(transform);

            // Advances before rotating: with [A, B], an entry at index 0 moves to 1, the barrel
            // turns to B and the player leaves toward B.
            currentInstruction = (currentInstruction + 1) % moveInstructions.Length;
            rotatingBlock = GetComponent<RotatingBlock>();
          yield return StartCoroutine(rotatingBlock.RotateTo(moveInstructions[currentInstruction]));


            player.SetDirection(moveInstructions[currentInstruction]);


            GameInput.Instance.UnPauseInput();

            // The player stays parented until its state leaves WaitingForInput, then is detached.
            yield return new WaitUntil(() => player.state != Player.State.WaitingForInput);

            player.transform.SetParent(null);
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
            currentInstruction = 0;
            if (!rotatingBlock)
            {
                rotatingBlock = GetComponent<RotatingBlock>();
            }
            if (moveInstructions.Length > 0)
            {
                if (rotatingBlock)
                    rotatingBlock.SetDirection(moveInstructions[currentInstruction]);
                transform.rotation = DirectionUtility.DirectionToQuaternion(moveInstructions[currentInstruction]);

            }

            // Restores the trigger so the player can enter again.
            GetComponent<BoxCollider2D>().isTrigger = true;
        }
    }

}
