using UnityEngine;

namespace HalloweenHeim.Utils
{
    public static class Helper
    {
        /// <summary>
        /// Adds the object itself, not a copy, to the scene's prefab list; with registerName, also
        /// to the scene's name lookup, which the scene built in its own Awake and which GetPrefab
        /// reads.
        /// </summary>
        public static void AddClonedObject(ZNetScene zNetScene, GameObject gameObject, bool registerName)
        {
            zNetScene.m_prefabs.Add(gameObject);
            if (registerName)
            {
                zNetScene.m_namedPrefabs[gameObject.name.GetStableHashCode()] = gameObject;
            }
        } //End AddClonedObject
    }
}
