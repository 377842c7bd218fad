/*
 * Keeps one reusable instance each of the block and collectable effects, moving and replaying it
 * on demand. It also plays a scene-placed win effect together with a camera rumble and a sound.
 */
using UnityEngine;

using LANNEREL;

public class Particles : MonoBehaviour
{
    public static Particles Instance { get; private set; }

    [SerializeField]
    private ParticleSystem winParticles;

    public GameObject blockParticlesPrefab;
    public GameObject collectableParticlesPrefab;

    private ParticleSystem blockInstance;
    private ParticleSystem collectableInstance;

    private void Start()
    {
        // Instance is assigned in Start, so it is null for callers that run before this object
        // starts.
        Instance = this;
        blockInstance = ParticleSystem.Instantiate(blockParticlesPrefab).GetComponent<ParticleSystem>();
        collectableInstance = ParticleSystem.Instantiate(collectableParticlesPrefab).GetComponent<ParticleSystem>();
    }

    public void PlayBlockParticles(Vector3 pos)
    {
        if (blockInstance)
        {
            // Each effect has a single instance, so repeated calls reuse it at the new position
            // instead of spawning more.
            blockInstance.transform.position = pos;
            blockInstance.Play();
        }
    }

    public void PlayCollectableParticles(Vector3 pos)
    {
        if (collectableInstance)
        {
            collectableInstance.transform.position = pos;
            collectableInstance.Play();
        }
    }

    public void PlayWinParticles(Vector3 pos)
    {
        if (winParticles)
        {
            winParticles.Play();
        }

        // The rumble and the Confetti sound play even when no win effect is assigned.
        GameCamera.instance.Rumble(0.25f);

        SoundManager.instance.PlayClip("Confetti");
    }
}
