using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _instance;

    /// <summary>
    /// Lazy lookup. It finds an existing instance in the scene, or creates a GameObject named after
    /// the type.
    /// </summary>
    public static T instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<T>();

                if (!_instance)
                {
                    var go = new GameObject();
                    _instance = go.AddComponent<T>();
                    go.name = _instance.GetType().Name;
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// _instance is set only by the getter. Destroy is deferred to the end of the frame, so
    /// subclass code after base.Awake still runs on a duplicate.
    /// </summary>
    protected void Awake()
    {
        // check to see if there's already a _instance, and it's not this one
        if (_instance && _instance != this)
        {
            // destroy this, as it is a duplicate
            Destroy(gameObject);
        }
    }
}
