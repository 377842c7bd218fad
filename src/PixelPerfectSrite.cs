using UnityEngine;

public class PixelPerfectSrite : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }
}
