/*
 * Moves the camera through one follow routine at a time, started by LookAtPosition, FollowPole or
 * FollowPlayer, each of which stops the previous one. Every frame the routine lerps toward a goal,
 * which the current CameraZone may clamp, plus effectForce, an offset written by the Bump or
 * Rumble routine. Zones are stacked in zoneList as the player enters them, and the latest one is
 * active. Only one effect runs at a time; a bump or rumble requested during another is ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class GameCamera : Singleton<GameCamera>
    {
        public SpriteRenderer backgroundSprite;
        [SerializeField]
      
        float bumpDistance = 1f;
        [SerializeField]
        float bumpStartSpeed = 5f;
        [SerializeField]
        float bumpReturnSpeed = 5f;
        [SerializeField]
        float rumbleRange = 1f;
        [SerializeField]
        float rumbleSpeed = 5f;
        [SerializeField]
        float rumbleDuration = 3f;
        [SerializeField]
        float rumbleFrequency = .5f;
        public float speed = 3;
        public float lookAhead = 2;

        public Vector3 offset = new Vector3(0, 0, -5);

        /// <summary>
        /// The most recently entered zone still in zoneList, or null when there is none; the follow
        /// routines clamp to it.
        /// </summary>
        CameraZone currentZone;
        List<CameraZone> zoneList = new List<CameraZone>();
        Coroutine currentRoutine;
        /// <summary>
        /// Added to every follow goal each frame; only the effect routines change it, and they
        /// return it to zero when done.
        /// </summary>
        Vector3 effectForce = Vector2.zero;

        /// <summary>
        /// Non-null while a bump or rumble runs; acts as the lock that blocks a new effect from
        /// starting.
        /// </summary>
        IEnumerator effect;


        public void AddZone(CameraZone cameraZone)
        {
            zoneList.Add(cameraZone);
            currentZone = cameraZone;
        }

        public void RemoveZone(CameraZone cameraZone)
        {
            // Falls back to the newest remaining zone: enter A, enter B, leave B makes A current
            // again, while leaving A while still in B keeps B.
            zoneList.Remove(cameraZone);
            if (zoneList.Count == 0)
            {
                currentZone = null;
            }
            else
            {
                currentZone = zoneList[zoneList.Count - 1];
            }
        }

        /// <summary>
        /// Replaces any running follow routine, so calls to these three methods never stack.
        /// </summary>
        public void LookAtPosition(Vector3 target, float delay = 0)
        {
            if (currentRoutine != null)
                StopCoroutine(currentRoutine);
            currentRoutine = StartCoroutine(LookAtPositionRoutine(target, delay));
        }

        public void FollowPole(Transform pole, float delay = 0)
        {
            if (currentRoutine != null)
                StopCoroutine(currentRoutine);
            currentRoutine = StartCoroutine(FollowTargetRoutine(pole, delay));
        }

        public void FollowPlayer(Player target, float delay = 0)
        {
            if (currentRoutine != null)
                StopCoroutine(currentRoutine);
            currentRoutine = StartCoroutine(FollowPlayerRoutine(target, delay));
        }

        IEnumerator LookAtPositionRoutine(Vector3 target, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }



            // The distance check uses the target with the offset and stops within 0.01 units.
            target += offset;

            float limitSquared = 0.01f * 0.01f;
            float distanceSquared = (target - transform.position).sqrMagnitude;

            while (distanceSquared > limitSquared)
            {
                if (currentZone == null)
                {
                    // A Lerp with t = speed × deltaTime closes a fixed share of the gap each
                    // frame. At speed 3 and 60 fps the camera moves 5% of the remaining distance,
                    // so the approach slows as it nears the goal.
                    transform.position = Vector3.Lerp(transform.position, target + effectForce, speed * Time.deltaTime);
                }
                else
                {
                    Vector3 clampedTarget = currentZone.GetClampedPosition(target) + offset + effectForce;
                    transform.position = Vector3.Lerp(transform.position, clampedTarget, speed * Time.deltaTime);
                }

                distanceSquared = (target - transform.position).sqrMagnitude;
                yield return null;

            }

            // Snaps exactly onto the target once within 0.01 units.
            transform.position = target;
        }

        IEnumerator FollowTargetRoutine(Transform target, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // Moves by the target's per-frame displacement, starting from the camera's own
            // position, so the camera keeps its current offset from the pole instead of jumping
            // onto it.
            Vector3 targetPos = transform.position;


            Vector3 targetPosCache = target.position;




            while (true)
            {

                targetPos += target.position - targetPosCache;
                if (currentZone)
                {
                    targetPos = currentZone.GetClampedPosition(targetPos);
                }
                // Keeps the camera's z, so only x and y follow the pole.
                transform.position = Vector3.Lerp(transform.position, new Vector3(targetPos.x, targetPos.y, transform.position.z) + effectForce, speed * Time.deltaTime);

                targetPosCache = target.position;
                yield return null;
            }
        }

        IEnumerator FollowPlayerRoutine(Player target, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }


            // The direction vector is recomputed only when the player's direction changes.
            Direction playerDirection = target.direction;
            Vector3 directionOffset = DirectionUtility.DirectionToVector(playerDirection);
            while (true)
            {

                if (playerDirection != target.direction)
                {
                    playerDirection = target.direction;
                    directionOffset = DirectionUtility.DirectionToVector(playerDirection);
                }
                if (currentZone == null)
                {
                    // Aims lookAhead units ahead of the player along its direction. With lookAhead
                    // 2 and the player heading along the unit x vector, the goal is 2 units in
                    // front, and offset and effectForce are then added.
                    transform.position = Vector3.Lerp(transform.position, target.transform.position + directionOffset * lookAhead + offset + effectForce, speed * Time.deltaTime);
                }
                else
                {
                    Vector3 clampedTarget = currentZone.GetClampedPosition(target.transform.position + directionOffset * lookAhead) + offset + effectForce;
                    transform.position = Vector3.Lerp(transform.position, clampedTarget, speed * Time.deltaTime);

                }

                yield return null;
            }
        }

        public void Bump(Vector2 force)
        {
            if (effect == null)
            {
                effect = BumpRoutine(force);
                StartCoroutine(effect);
            }
        }

        IEnumerator BumpRoutine(Vector2 force)
        {
            // Scales the push to bumpDistance whatever the input size. effectForce eases out to it
            // and then back to zero, each phase ending within 0.05 units.
            force = force.normalized * bumpDistance;
            while (Vector2.Distance(effectForce, force) > .05f)
            {

                effectForce = Vector2.Lerp(effectForce, force, Time.deltaTime * bumpStartSpeed);
                yield return null;
            }

            while (Vector2.Distance(effectForce, Vector2.zero) > .05f)
            {

                effectForce = Vector2.Lerp(effectForce, Vector2.zero, Time.deltaTime * bumpReturnSpeed);
                yield return null;
            }
            effectForce = Vector2.zero;
            effect = null;
        }

        public void Rumble(float duration = 0)
        {
            if (effect == null)
            {
                effect = RumbleRoutine(duration);
                StartCoroutine(effect);
            }
        }

        IEnumerator RumbleRoutine(float duration)
        {
            // A duration of zero or less falls back to rumbleDuration.
            float timer = duration > 0 ?  duration :  rumbleDuration;
            float frequency = rumbleFrequency;
            while (timer > 0)
            {
                float angle = UnityEngine.Random.Range(0f, 360f);
                // Picks a random point on a circle of radius rumbleRange.
                Vector2 force = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * rumbleRange;
                // Moves toward the point until it is reached or rumbleFrequency seconds pass, then
                // picks another. The timer only counts down here, so a frequency of 0.5 and a
                // duration of 3 give about six points or more.
                while (Vector2.Distance(effectForce, force) > .05f && frequency > 0)
                {

                    effectForce = Vector2.Lerp(effectForce, force, Time.deltaTime * rumbleSpeed);

                    frequency -= Time.deltaTime;
                    timer -= Time.deltaTime;
                    yield return null;
                }

                frequency = rumbleFrequency;
            }
            // Eases back to zero before releasing the effect lock.
            while (Vector2.Distance(effectForce, Vector2.zero) > .05f)
            {

                effectForce = Vector2.Lerp(effectForce, Vector2.zero, Time.deltaTime * rumbleSpeed);
                yield return null;
            }
            effectForce = Vector2.zero;
            effect = null;
        }
    }
}
