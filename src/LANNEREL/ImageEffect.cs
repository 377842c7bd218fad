using UnityEngine;

namespace LANNEREL
{
    /// <summary>
    /// The main camera's full-screen effect; each world sets its material.
    /// </summary>
    public class ImageEffect : MonoBehaviour
    {
        public Material effectMaterial;
    }
}
