/*
 * Plays sound effects by id through the shared SoundManager, either only when the object is near
 * the visible screen or from anywhere.
 */
using UnityEngine;

public class AnimatorSFX : MonoBehaviour
{
    public void PlaySFX(string id)
    {
        Vector3 posVp = Camera.main.WorldToViewportPoint(transform.position);

        // The viewport test allows a 10% margin on each side, so an x of 1.05 still plays the
        // sound and an x of 1.2 does not.
        if (posVp.x > -0.1f && posVp.x < 1.1f && posVp.y > -0.1f && posVp.y < 1.1f)
        {
            SoundManager.instance.PlayClip(id);
        }
    }

    public void PlaySFXFromAnyWhere(string id)
    {
        SoundManager.instance.PlayClip(id);
    }
}
