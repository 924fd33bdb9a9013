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
    private static readonly Lazy<Plugin> _plugin = new Lazy<Plugin>(() =>
    {
        var plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        plugin.Awake();
        return plugin;
    });

    public PluginTests() => _ = _plugin.Value;

    [Fact]
    public void Start_PutsThePrefabsOnTheGamesShadersAndPatchesBothMethods()
    {
        var prefabs = typeof(Plugin).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
            .Where(field => field.FieldType == typeof(GameObject))
            .Select(field => (GameObject)field.GetValue(null))
            .ToList();

        Assert.Equal(17, prefabs.Count);
        Assert.All(prefabs, prefab =>
        {
            var materials = prefab.GetComponentsInChildren<Renderer>(true).SelectMany(renderer => renderer.sharedMaterials).ToList();
            Assert.NotEmpty(materials);
            Assert.All(materials, material => Assert.Same(Shader.Find(material.shader.name), material.shader));
        });
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(ZNetScene), "Awake")).Postfixes);
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(ZoneSystem), "ValidateVegetation")).Prefixes);
    }
}
