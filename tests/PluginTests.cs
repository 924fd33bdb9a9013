using System;
using System.Linq;
using System.Reflection;
using HalloweenHeim;
using HarmonyLib;
using UnityEngine;
using Xunit;

// Harmony's patches and Plugin's fields are process-wide, so the plugin wakes once, as BepInEx's
// chainloader wakes it, and the tests of one class run one after another.
public class PluginTests
{
    /// <summary>
    /// Lazy's default mode is thread-safe, so Awake runs once even if several test instances start
    /// together.
    /// </summary>
    private static readonly Lazy<Plugin> _plugin = new Lazy<Plugin>(() =>
    {
        var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        plugin.Awake();
        return plugin;
    });

    /// <summary>
    /// xUnit makes a new instance for each test, so reading Value here ensures every test sees the
    /// plugin awake.
    /// </summary>
    public PluginTests() => _ = _plugin.Value;

    // The game calls these private methods itself; the engine finds Awake by name.
    private static void Call(object target, string method) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    private static ZNetScene WakeScene(params string[] gamePrefabs)
    {
        var scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
        // The game's prefabs go in before Awake, so the Awake postfix sees them.
        scene.m_prefabs.AddRange(gamePrefabs.Select(name => new GameObject(name)));
        Call(scene, "Awake");
        return scene;
    }

    [Fact]
    public void Start_PutsThePrefabsOnTheGamesShadersAndPatchesBothMethods()
    {
        var prefabs = typeof(Plugin).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
            .Where(field => field.FieldType == typeof(GameObject))
            .Select(field => (GameObject)field.GetValue(null))
            .ToList();

        // Counts the plugin's static, non-public GameObject fields; any added or removed asset
        // field changes this count.
        Assert.Equal(17, prefabs.Count);
        Assert.All(prefabs, prefab =>
        {
            var materials = prefab.GetComponentsInChildren<Renderer>(true).SelectMany(renderer => renderer.sharedMaterials).ToList();
            Assert.NotEmpty(materials);
            // Shader.Find returns the engine's single instance for a name, so a bundle shader left
            // in place fails Same.
            Assert.All(materials, material => Assert.Same(Shader.Find(material.shader.name), material.shader));
        });
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(ZNetScene), "Awake")).Postfixes);
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(ZoneSystem), "ValidateVegetation")).Prefixes);
    }

    [Fact]
    public void NetworkScene_FindsEveryAssetAndGivesTheLogAndBushesTheScenesWood()
    {
        var scene = WakeScene("Wood", "Stone");
        // Index 0 is the game's Wood, which the drop tables must reference as that same object.
        var wood = scene.m_prefabs[0];

        // There are 2 game prefabs plus 27 assets, so 29 distinct names are expected.
        Assert.Equal(2 + 27, scene.m_prefabs.Select(prefab => prefab.name).Distinct().Count());
        // This catches duplicate names that Distinct hides, because the name lookup keeps only one
        // object per hash.
        Assert.All(scene.m_prefabs, prefab => Assert.Same(prefab, scene.GetPrefab(prefab.name)));
        var tables = new[]
        {
            scene.GetPrefab("BHH_DeadTreeLog").GetComponent<TreeLog>().m_dropWhenDestroyed,
            scene.GetPrefab("BHH_DeadBush1").GetComponent<DropOnDestroyed>().m_dropWhenDestroyed,
            scene.GetPrefab("BHH_DeadBush2").GetComponent<DropOnDestroyed>().m_dropWhenDestroyed,
            scene.GetPrefab("BHH_DeadBush3").GetComponent<DropOnDestroyed>().m_dropWhenDestroyed
        };
        Assert.All(tables, table =>
        {
            var drop = Assert.Single(table.m_drops);
            Assert.Same(wood, drop.m_item);
            Assert.Equal((1, 1, false), (drop.m_stackMin, drop.m_stackMax, drop.m_dontScale));
        });
    }

    [Fact]
    public void NetworkScene_WithNoPrefabsIsLeftAlone()
    {
        // Without game prefabs there is no Wood, and the test expects nothing to be added.
        Assert.Empty(WakeScene().m_prefabs);
    }

    [Fact]
    public void Vegetation_AddsEachEntryOnceBesideTheGamesOwnHoweverOftenItRuns()
    {
        var zoneSystem = new GameObject("_ZoneSystem").AddComponent<ZoneSystem>();
        var gameEntry = new ZoneSystem.ZoneVegetation { m_name = "Beech" };
        zoneSystem.m_vegetation.Add(gameEntry);

        Call(zoneSystem, "ValidateVegetation");
        // The second call checks that running again adds no duplicates.
        Call(zoneSystem, "ValidateVegetation");

        // The expected 16 names are 7 trees, then 6 pumpkin trees, then 3 bushes, in this order.
        var expected = Enumerable.Range(1, 7).Select(i => $"BHH_DeadTree{i}")
            .Concat(Enumerable.Range(1, 6).Select(i => $"BHH_DeadTreePumpkin{i}"))
            .Concat(Enumerable.Range(1, 3).Select(i => $"BHH_DeadBush{i}"));
        Assert.Same(gameEntry, zoneSystem.m_vegetation[0]);
        Assert.Equal(expected, zoneSystem.m_vegetation.Skip(1).Select(entry => entry.m_prefab.name));
    }
}
