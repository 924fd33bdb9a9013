// Stand-in for the game: only the types and members that the plugin and its host use. There is no
// lifecycle; whoever does the game's part calls the private Awake and ValidateVegetation by name,
// as the engine and the game would.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StringExtensions
{
    // A hash that stays the same across runs and processes, unlike string.GetHashCode.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            var hash = 17;
            foreach (var c in str)
            {
                hash = hash * 31 + c;
            }
            return hash;
        }
    }
}

public class ZNetScene : MonoBehaviour
{
    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    private void Awake()
    {
        foreach (var prefab in m_prefabs)
        {
            m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        }
    }

    public GameObject GetPrefab(string name) =>
        m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out var prefab) ? prefab : null;
}

public class ZoneSystem : MonoBehaviour
{
    public List<ZoneVegetation> m_vegetation = new List<ZoneVegetation>();

    // The game's checks of its entries are not rebuilt.
    private void ValidateVegetation()
    {
    }

    public class ZoneVegetation
    {
        public string m_name;
        public GameObject m_prefab;
        public bool m_enable;
        public float m_min;
        public float m_max;
        public bool m_forcePlacement;
        public float m_scaleMin;
        public float m_scaleMax;
        public float m_randTilt;
        public float m_chanceToUseGroundTilt;
        public Heightmap.Biome m_biome;
        public Heightmap.BiomeArea m_biomeArea;
        public bool m_blockCheck;
        public bool m_snapToStaticSolid;
        public float m_minAltitude;
        public float m_maxAltitude;
        public float m_minVegetation;
        public float m_maxVegetation;
        public float m_minOceanDepth;
        public float m_maxOceanDepth;
        public float m_minTilt;
        public float m_maxTilt;
        public float m_terrainDeltaRadius;
        public float m_maxTerrainDelta;
        public float m_minTerrainDelta;
        public bool m_snapToWater;
        public float m_groundOffset;
        public int m_groupSizeMin;
        public int m_groupSizeMax;
        public float m_groupRadius;
        public bool m_inForest;
        public float m_forestTresholdMin;
        public float m_forestTresholdMax;
    }
}

public class Heightmap
{
    [Flags]
    public enum Biome
    {
        Meadows = 1,
        Swamp = 2,
        BlackForest = 4,
        Plains = 8,
        Mistlands = 16
    }

    public enum BiomeArea
    {
        Everything
    }
}

public class TreeLog : MonoBehaviour
{
    public DropTable m_dropWhenDestroyed = new DropTable();
}

public class DropOnDestroyed : MonoBehaviour
{
    public DropTable m_dropWhenDestroyed = new DropTable();
}

public class DropTable
{
    public List<DropData> m_drops = new List<DropData>();

    public class DropData
    {
        public GameObject m_item;
        public int m_stackMin;
        public int m_stackMax;
        public bool m_dontScale;
    }
}
