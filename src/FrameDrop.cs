/*
 * Slows game time almost to a stop for a given duration, then restores it, and ignores new
 * requests while a slowdown is running.
 */
using UnityEngine;

using System.Collections;

public class FrameDrop : MonoBehaviour
{
    public static FrameDrop Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    private bool running = false;

    public void Drop(float delta)
    {
        if (running)
        {
            return;
        }

        StartCoroutine(drop(delta));
    }

    private IEnumerator drop(float delta)
    {
        if (running)
        {
            yield return true;
        }

        running = true;

        // Time.deltaTime is scaled by this factor, so the timer is scaled the same way and the
        // wait lasts about delta seconds of real time. For example, delta 0.1 gives a timer of
        // 0.0001, and at 30 frames per second each frame subtracts about 0.000033, so roughly
        // three frames pass.
        Time.timeScale = 0.001f;
        
        float timer = delta * Time.timeScale;
        
        yield return null;

        // wait for that double frame
        while (timer >= 0)
        {
            timer -= Time.deltaTime;
            
            yield return null;
        }

        // Time scale is set back to exactly 1, not to whatever value it had before.
        Time.timeScale = 1;

        running = false;

        yield return true;
    }
}
