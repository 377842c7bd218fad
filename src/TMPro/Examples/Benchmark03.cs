/*
 * Spawns NumberOfNPC yellow "@" labels at the world origin when the scene starts, choosing the
 * text component by SpawnType. A SpawnType of 0 builds TextMeshPro objects, and any other value
 * builds legacy TextMesh objects drawn with TheFont.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {

        }


        // Use this for initialization
        void Start()
        {
            // All labels share position (0,0,0), so the default 12 render stacked on one spot.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0) // TMP
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro floatingText = go.AddComponent<TextMeshPro>();

                    floatingText.alignment = TextAlignmentOptions.Center;
                    floatingText.fontSize = 96;
                    floatingText.text = "@";
                    floatingText.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh floatingText = go.AddComponent<TextMesh>();
                    // The renderer's material comes from TheFont, so TheFont must be assigned
                    // whenever SpawnType is not 0.
                    floatingText.GetComponent<Renderer>().sharedMaterial = TheFont.material;

                    floatingText.font = TheFont;
                    floatingText.anchor = TextAnchor.MiddleCenter;
                    floatingText.fontSize = 96;
                    floatingText.color = new Color32(255, 255, 0, 255);
                    floatingText.text = "@";


                }
            }


        }
    }
}
