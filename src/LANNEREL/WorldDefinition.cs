/*
 * An asset describing one world: the ordered level resource names plus sprites, materials and
 * particles for play and level select. Definitions load by id from "WorldDefinitions/" in
 * Resources. GetAllDefinitions caches them in the library's order. Level lookups work by position
 * in levels.
 */
using UnityEngine;

/// <summary>
/// A simple script that points to levels and backgrounds as
/// assets for levels to use, and to the level select assets.
/// </summary>
namespace LANNEREL
{
    [CreateAssetMenu]
    public class WorldDefinition : ScriptableObject
    {
        public string[] levels;
        public Sprite levelBackgroundSprite;
        public Material imageEffectMaterial;
        public ParticleSystem playerParticlesPrefab;

        [Header("Level Select assets")]
        public Sprite panelBackground;
        public Sprite panelIcon;
        public Sprite completedIcon;
        public Sprite notCompletedIcon;
        public Sprite buttonSprite;
        public Sprite buttonPressedSprite;
        public Sprite buttonInactiveSprite;

        private static WorldDefinition[] defs;
        
        public static WorldDefinition GetDefinition(string id)
        {
            return Resources.Load<WorldDefinition>("WorldDefinitions/" + id);
        }

        public static WorldDefinition[] GetAllDefinitions()
        {
            if (defs == null)
            {
                // Definitions are loaded once and cached, so later calls return the same array.
                string[] filenames = Resources.Load<WorldDefinitionLibrary>("WorldDefinitions/WorldDefinitionLibrary").worlds;

                defs = new WorldDefinition[filenames.Length];

                for (int i = 0; i < filenames.Length; i++)
                {
                    defs[i] = GetDefinition(filenames[i]);
                }
            }

            return defs;
        }

        public string GetNextLevel(string original)
        {
            int current = GetLevelIndex(original);
            // An unknown name and the world's last level both yield null.
            if (current == -1)
                return null;

            ++current;
            if (current < levels.Length)
                return levels[current];
            return null;
        }

        public int GetLevelIndex(string id)
        {
            return System.Array.IndexOf(levels, id);
        }

        public int GetWorldIndex()
        {
            // The index is -1 until GetAllDefinitions has filled the cache.
            return defs == null ? -1 : System.Array.IndexOf(defs, this);
        }
    }
}
