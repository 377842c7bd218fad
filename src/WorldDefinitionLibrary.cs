/*
 * Lists world definition asset names, in order, for GetAllDefinitions to load.
 */
using UnityEngine;

[CreateAssetMenu]
public class WorldDefinitionLibrary : ScriptableObject
{
    public string[] worlds;
}
