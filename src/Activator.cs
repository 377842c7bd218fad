/*
 * Bridges one component that reports an on/off state to another that can be switched. It polls the
 * state each frame and calls Activate or Deactivate only when that state changes.
 */
using UnityEngine;

public class Activator : MonoBehaviour
{

    public MonoBehaviour activator;
    public MonoBehaviour activatable;

    IActivator iActivator;
    IActivatable iActivatable;

    /// <summary>
    /// Last state read from the activator, so Update reacts to changes rather than to the current
    /// level of the state.
    /// </summary>
    bool activeCache;
    
    // Use this for initialization
    private void Start()
    {
        if (activator is IActivator)
        {
            iActivator = (IActivator)activator;
        }
        else
        {
            Debug.LogError(activator.name + " is not a valid IActivator");
        }

        if (activatable is IActivatable)
        {
            iActivatable = (IActivatable)activatable;
        }
        else
        {
            Debug.LogError(activatable.name + " is not a valid IActivatable");
        }
        
        // The target always starts deactivated; caching the current state here means an activator
        // that is already on at startup does not fire Activate on the first frame.
        iActivatable.Deactivate();
        activeCache = iActivator.IsActive();
    }

    // Update is called once per frame
    private void Update()
    {
        bool active = iActivator.IsActive();
        if (!activeCache && active) // switch turned on
        {
            iActivatable.Activate();
        }
        else if (activeCache && !active) // switch turned off
        {
            iActivatable.Deactivate();
        }
        activeCache = active;
    }
}
