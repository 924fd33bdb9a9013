// The start: it does the host's part and no more. Like BepInEx's chainloader it adds the plugin to
// a manager object and wakes it; like the game it wakes a network scene holding the prefabs named
// on the command line, then validates a zone system's vegetation twice.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using HalloweenHeim;
using UnityEngine;

var info = typeof(Plugin).GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"Loading [{info.Name} {info.Version}]");
new GameObject("BepInEx_Manager").AddComponent<Plugin>().Awake();

var scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
scene.m_prefabs.AddRange(args.Select(name => new GameObject(name)));
Call(scene, "Awake");

var zoneSystem = new GameObject("_ZoneSystem").AddComponent<ZoneSystem>();
Call(zoneSystem, "ValidateVegetation");
Call(zoneSystem, "ValidateVegetation");

var found = scene.m_prefabs.Where(prefab => scene.GetPrefab(prefab.name) == prefab).ToList();
Console.WriteLine($"The scene finds {found.Count} prefabs by name:");
found.ForEach(prefab => Console.WriteLine($"  {prefab.name}"));

foreach (var dropper in new[] { "BHH_DeadTreeLog", "BHH_DeadBush1", "BHH_DeadBush2", "BHH_DeadBush3" })
{
    var prefab = scene.GetPrefab(dropper);
    if (prefab == null)
    {
        Console.WriteLine($"{dropper}: not in the scene");
        continue;
    }
    var table = prefab.GetComponent<TreeLog>()?.m_dropWhenDestroyed ?? prefab.GetComponent<DropOnDestroyed>().m_dropWhenDestroyed;
    var drops = table.m_drops.Select(drop => $"{drop.m_item?.name} ({drop.m_stackMin} to {drop.m_stackMax})");
    Console.WriteLine($"{dropper} drops: {string.Join(", ", drops)}");
}

Console.WriteLine($"The zone system holds {zoneSystem.m_vegetation.Count} vegetation entries:");
zoneSystem.m_vegetation.ForEach(entry => Console.WriteLine($"  {entry.m_name}: {entry.m_prefab.name}"));

static void Call(object target, string method) =>
    target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
