/*
 * Loads sixteen decorative objects (seven dead trees, six pumpkin variants, one log and three
 * bushes) from an asset bundle embedded in this assembly, then feeds them into the game's scene
 * registry and world-generation vegetation table. Awake fills the static prefab fields and the
 * static bundle reference, and only then applies the Harmony patches. After ZNetScene.Awake,
 * RegisterPrefabs hands every prefab plus a set of effect assets to Utils.Helper.AddClonedObject
 * and replaces the drop tables of the log and bushes. Before ZoneSystem.ValidateVegetation runs,
 * SetupVegetation rebuilds sixteen ZoneVegetation entries and appends them. Because
 * _vegetationList remembers what was appended, a repeat call can remove the earlier entries first.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using ServerSync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HalloweenHeim
{
    /// <summary>
    /// Plugin entry point. All of its state is static, so the nested Patches class can reach the
    /// prefabs and the bundle without holding an instance.
    /// </summary>
    [BepInPlugin(modGUID, modName, modVersion)]
    public class Plugin : BaseUnityPlugin
    {
        #region [Declarations]
        // Mod
        private const string modGUID       = "seltetor" + "." + modName;
        /// <summary>
        /// nameof on the namespace yields its identifier as a compile-time string. Renaming the
        /// namespace therefore changes modName, and through it modGUID, the Harmony id and the
        /// ConfigSync id.
        /// </summary>
        public const string modName        = nameof(HalloweenHeim);
        public const string modAuthor      = "seltetor";
        public const string modVersion     = "1.0.4";
        /// <summary>
        /// Built by compile-time concatenation from modAuthor and modName, so it follows any change
        /// to either constant.
        /// </summary>
        public const string modLink        = "https://valheim.thunderstore.io/package/" + modAuthor + "/" + modName + "/";

        /// <summary>
        /// Keyed by modGUID and created during type initialisation. It does nothing until Awake
        /// calls PatchAll on it, after every prefab field is set.
        /// </summary>
        private static readonly Harmony _harmony = new Harmony(modGUID);
        /// <summary>
        /// Uses the same id as the Harmony instance. CurrentVersion and MinimumRequiredVersion are
        /// both set from modVersion, so the required minimum always equals the version this build
        /// reports.
        /// </summary>
        private static readonly ConfigSync _configSync = new ConfigSync(modGUID)
        {
            DisplayName = modName,
            CurrentVersion = modVersion,
            MinimumRequiredVersion = modVersion
        };

        // Asset bundle
        private static AssetBundle _halloweenBundle;

        // Prefabs
        private static GameObject _deadTree1;               // BHH_DeadTree1
        /// <summary>
        /// Each of these fields holds the bundle's own asset as returned by LoadAsset in Awake.
        /// RegisterPrefabs and SetupVegetation both read them, so they must be assigned before
        /// either patch can fire.
        /// </summary>
        private static GameObject _deadTree2;               // BHH_DeadTree2
        private static GameObject _deadTree3;               // BHH_DeadTree3
        private static GameObject _deadTree4;               // BHH_DeadTree4
        private static GameObject _deadTree5;               // BHH_DeadTree5
        private static GameObject _deadTree6;               // BHH_DeadTree6
        private static GameObject _deadTree7;               // BHH_DeadTree7
        /// <summary>
        /// The six pumpkin variants are only registered and placed. Unlike the log and the bushes,
        /// their drop tables are left as they come from the bundle.
        /// </summary>
        private static GameObject _deadTreePumpkin1;        // BHH_DeadTreePumpkin1
        private static GameObject _deadTreePumpkin2;        // BHH_DeadTreePumpkin2
        private static GameObject _deadTreePumpkin3;        // BHH_DeadTreePumpkin3
        private static GameObject _deadTreePumpkin4;        // BHH_DeadTreePumpkin4
        private static GameObject _deadTreePumpkin5;        // BHH_DeadTreePumpkin5
        private static GameObject _deadTreePumpkin6;        // BHH_DeadTreePumpkin6

        /// <summary>
        /// The log and the three bushes are the only prefabs whose drop tables RegisterPrefabs
        /// overwrites, each with a single Wood drop.
        /// </summary>
        private static GameObject _deadTreeLog;             // BHH_DeadTreeLog
        private static GameObject _deadBush1;               // BHH_DeadBush1
        private static GameObject _deadBush2;               // BHH_DeadBush2
        private static GameObject _deadBush3;               // BHH_DeadBush3

        // Zone Vegetation
        private static readonly List<ZoneSystem.ZoneVegetation> _vegetationList = new List<ZoneSystem.ZoneVegetation>();

        #endregion

        /// <summary>
        /// Unity calls this once when the plugin component starts. The order is localisation, then
        /// the bundle, then every prefab load with its shader pass, then patching. If any step
        /// throws, for example the resource lookup, Awake ends before PatchAll runs, and no prefab
        /// or vegetation is ever injected.
        /// </summary>
        public void Awake()
        {
            // Runs before anything touches the bundle. It has no dependency on the assets loaded
            // below.
            LocalizationManager.Localizer.Load();

            // The bundle is kept in a static field rather than a local, because RegisterPrefabs
            // later loads effect assets from it. It must therefore stay loaded for as long as the
            // patches can fire.
            _halloweenBundle = GetAssetBundleFromResources("hallowheimbundle");

            // ============================= Prefabs ==============================
            // BHH_DeadTree1
            _deadTree1 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree1");
            // The shader pass runs on the bundle's asset itself, before any registration. Whatever
            // RegisterPrefabs later hands to AddClonedObject has therefore already been through
            // it.
            Utils.ShaderReplacer.Replace(_deadTree1);

            // BHH_DeadTree2 
            _deadTree2 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree2");
            // Same load-then-replace pair as above. The asset name passed to LoadAsset must match
            // the bundle entry exactly, so renaming an asset in the bundle means changing the
            // string here too.
            Utils.ShaderReplacer.Replace(_deadTree2);

            // BHH_DeadTree3 
            _deadTree3 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree3");
            Utils.ShaderReplacer.Replace(_deadTree3);

            // BHH_DeadTree4 
            _deadTree4 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree4");
            // Every prefab field gets the same two steps. Adding a new variant needs a field, a
            // pair like this, a registration line in RegisterPrefabs and an entry in
            // SetupVegetation.
            Utils.ShaderReplacer.Replace(_deadTree4);

            // BHH_DeadTree5 
            _deadTree5 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree5");
            Utils.ShaderReplacer.Replace(_deadTree5);

            // BHH_DeadTree6 
            _deadTree6 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree6");
            Utils.ShaderReplacer.Replace(_deadTree6);

            // BHH_DeadTree7 
            _deadTree7 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTree7");
            Utils.ShaderReplacer.Replace(_deadTree7);

            // BHH_DeadTreePumpkin1
            _deadTreePumpkin1 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin1");
            // The pumpkin variants go through the same shader pass as the plain trees.
            Utils.ShaderReplacer.Replace(_deadTreePumpkin1);

            // BHH_DeadTreePumpkin2
            _deadTreePumpkin2 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin2");
            Utils.ShaderReplacer.Replace(_deadTreePumpkin2);

            // BHH_DeadTreePumpkin3
            _deadTreePumpkin3 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin3");
            Utils.ShaderReplacer.Replace(_deadTreePumpkin3);

            // BHH_DeadTreePumpkin4
            _deadTreePumpkin4 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin4");
            Utils.ShaderReplacer.Replace(_deadTreePumpkin4);

            // BHH_DeadTreePumpkin5
            _deadTreePumpkin5 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin5");
            Utils.ShaderReplacer.Replace(_deadTreePumpkin5);

            // BHH_DeadTreePumpkin6
            _deadTreePumpkin6 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreePumpkin6");
            Utils.ShaderReplacer.Replace(_deadTreePumpkin6);

            // BHH_DeadTreeLog
            _deadTreeLog = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadTreeLog");
            // The log is loaded like the trees. Its drop table is only overwritten later in
            // RegisterPrefabs, once the scene can supply the Wood prefab.
            Utils.ShaderReplacer.Replace(_deadTreeLog);

            // BHH_DeadBush1
            _deadBush1 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadBush1");
            // The bushes are loaded like the trees, and their drop tables are likewise set later
            // in RegisterPrefabs rather than here.
            Utils.ShaderReplacer.Replace(_deadBush1);

            // BHH_DeadBush2
            _deadBush2 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadBush2");
            Utils.ShaderReplacer.Replace(_deadBush2);

            // BHH_DeadBush3
            _deadBush3 = _halloweenBundle.LoadAsset<GameObject>("BHH_DeadBush3");
            // This is the last prefab load; PatchAll comes directly after it.
            Utils.ShaderReplacer.Replace(_deadBush3);

            // Harmony
            // Patching comes last, so neither postfix nor prefix can run before every prefab field
            // has been assigned.
            _harmony.PatchAll(Assembly.GetExecutingAssembly());

        } //End awake

        #region [Methods]
        /// <summary>
        /// Runs from the ZNetScene.Awake postfix, with the scene that just woke. It works in four
        /// groups: the seven plain trees, the log with its drops, the six pumpkin trees, and the
        /// bushes with their drops. A final group loads and registers ten effect assets straight
        /// from the bundle. Every AddClonedObject call passes true. The drop edits look up Wood
        /// through this scene, which is why they happen here and not in Awake.
        /// </summary>
        private static void RegisterPrefabs(ZNetScene zNetScene)
        {
            // The plain trees need nothing beyond registration. Their drops, if any, come from the
            // bundle asset.
            Utils.Helper.AddClonedObject(zNetScene, _deadTree1, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree2, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree3, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree4, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree5, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree6, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTree7, true);

            #region [Tree Log]
            // The log is registered first and then edited. The edit below goes to the object held
            // in _deadTreeLog, not to anything AddClonedObject may return.
            Utils.Helper.AddClonedObject(zNetScene, _deadTreeLog, true);
            // The log asset must carry a TreeLog component; otherwise GetComponent yields null,
            // the member access throws, and every registration below this line is skipped. The
            // assignment swaps in a whole new list, so drops authored in the bundle are discarded.
            // With m_stackMin and m_stackMax both 1, the table holds exactly one Wood entry of
            // stack size one.
            _deadTreeLog.GetComponent<TreeLog>().m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>
            {
                new DropTable.DropData
                {
                    // Resolved by name from this scene on each call, so the drop points at the
                    // Wood prefab of the scene currently waking.
                    m_item = zNetScene.GetPrefab("Wood"),
                    m_stackMin = 1,
                    m_stackMax = 1,
                    m_dontScale = false
                }
            };
            #endregion

            // The pumpkin trees are registered after the log, with no drop edits.
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin1, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin2, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin3, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin4, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin5, true);
            Utils.Helper.AddClonedObject(zNetScene, _deadTreePumpkin6, true);

            #region [Dead Bush]
            // Same pattern as the log, but the bushes hold their drops on a DropOnDestroyed
            // component instead of TreeLog.
            Utils.Helper.AddClonedObject(zNetScene, _deadBush1, true);
            // Requires a DropOnDestroyed component on the bush asset. The new list replaces any
            // authored drops with one Wood entry, stack one.
            _deadBush1.GetComponent<DropOnDestroyed>().m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>
            {
                new DropTable.DropData
                {
                    m_item = zNetScene.GetPrefab("Wood"),
                    m_stackMin = 1,
                    m_stackMax = 1,
                    m_dontScale = false
                }
            };

            // Identical treatment to the first bush: register, then replace the drops.
            Utils.Helper.AddClonedObject(zNetScene, _deadBush2, true);
            // Same single Wood drop as the other bushes; the asset must also carry
            // DropOnDestroyed.
            _deadBush2.GetComponent<DropOnDestroyed>().m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>
            {
                new DropTable.DropData
                {
                    m_item = zNetScene.GetPrefab("Wood"),
                    m_stackMin = 1,
                    m_stackMax = 1,
                    m_dontScale = false
                }
            };

            // The third bush follows the same register-then-edit order.
            Utils.Helper.AddClonedObject(zNetScene, _deadBush3, true);
            // After this line all three bushes and the log drop exactly one Wood each.
            _deadBush3.GetComponent<DropOnDestroyed>().m_dropWhenDestroyed.m_drops = new List<DropTable.DropData>
            {
                new DropTable.DropData
                {
                    m_item = zNetScene.GetPrefab("Wood"),
                    m_stackMin = 1,
                    m_stackMax = 1,
                    m_dontScale = false
                }
            };

            #endregion
            #region [Utils]
            // The effect assets are loaded here rather than in Awake, so every ZNetScene.Awake
            // that passes the guard loads them again from the bundle. Only this water-impact asset
            // goes through the shader pass. The sound and other visual assets below are registered
            // as loaded.
            var waterImpact = _halloweenBundle.LoadAsset<GameObject>("bhh_fx_WaterImpact_Big");
            Utils.ShaderReplacer.Replace(waterImpact);
            Utils.Helper.AddClonedObject(zNetScene, waterImpact, true);

            // Sound assets are registered without the shader pass.
            var treeFall = _halloweenBundle.LoadAsset<GameObject>("bhh_sfx_tree_fall");
            Utils.Helper.AddClonedObject(zNetScene, treeFall, true);

            // Registered like the other sound assets, as loaded from the bundle.
            var treeFallHit = _halloweenBundle.LoadAsset<GameObject>("bhh_sfx_tree_fall_hit");
            Utils.Helper.AddClonedObject(zNetScene, treeFallHit, true);

            // Also registered as loaded, with no shader pass.
            var treeHit = _halloweenBundle.LoadAsset<GameObject>("bhh_sfx_tree_hit");
            Utils.Helper.AddClonedObject(zNetScene, treeHit, true);

            // This is the last of the sound assets.
            var woodBreak = _halloweenBundle.LoadAsset<GameObject>("bhh_sfx_wood_break");
            Utils.Helper.AddClonedObject(zNetScene, woodBreak, true);

            // The visual-effect assets below skip the shader pass as well, unlike the water impact
            // above.
            var beechSmallDestroy = _halloweenBundle.LoadAsset<GameObject>("bhh_vfx_beech_small1_destroy");
            Utils.Helper.AddClonedObject(zNetScene, beechSmallDestroy, true);

            // Loaded by exact asset name, like every other LoadAsset call in this method.
            var firlogDestroy = _halloweenBundle.LoadAsset<GameObject>("bhh_vfx_firlogdestroyed");
            Utils.Helper.AddClonedObject(zNetScene, firlogDestroy, true);

            // Registered with the same true flag as everything else.
            var sawdust = _halloweenBundle.LoadAsset<GameObject>("bhh_vfx_SawDust");
            Utils.Helper.AddClonedObject(zNetScene, sawdust, true);

            // Same load-and-register pair, with no edits.
            var swampTreeCut = _halloweenBundle.LoadAsset<GameObject>("bhh_vfx_swamptree_cut");
            Utils.Helper.AddClonedObject(zNetScene, swampTreeCut, true);

            // This is the last registration; nothing after it touches the scene.
            var treeFallHitVfx = _halloweenBundle.LoadAsset<GameObject>("bhh_vfx_tree_fall_hit");
            Utils.Helper.AddClonedObject(zNetScene, treeFallHitVfx, true);

            #endregion
        } //End RegisterPrefabs


        /// <summary>
        /// Runs as a prefix, so the entries are in zoneSystem.m_vegetation before
        /// ValidateVegetation processes the list. It first takes out the entries it added on any
        /// earlier call, then builds sixteen new ZoneVegetation objects, records them in
        /// _vegetationList and appends them. Trace: on the first call _vegetationList is empty,
        /// nothing is removed and sixteen entries are added. On a second call those sixteen are
        /// found and removed, then sixteen fresh ones are added, so the count stays at sixteen
        /// rather than growing to thirty-two.
        /// </summary>
        private static void SetupVegetation(ZoneSystem zoneSystem)
        {
            // Remove all our vegetation, if present, to guard against weird state (dev reloading assemblies without server restart).
            foreach (var zoneVegetation in _vegetationList.Where(item => zoneSystem.m_vegetation.Contains(item)))
            {
                // Removing from zoneSystem.m_vegetation inside this loop is fine, because the loop
                // enumerates _vegetationList, which is not changed until the Clear below. The
                // Contains filter only skips entries that are no longer in the game's list.
                zoneSystem.m_vegetation.Remove(zoneVegetation);
            }

            // Reset our list.
            _vegetationList.Clear();

            // All sixteen entries share every setting except m_prefab, m_name, m_groupRadius,
            // m_inForest and the two forest thresholds. The shared settings are: a count range
            // from 2 to 5, scale from 0.6 to 1.5, the same five-biome mask, altitude from 0 to
            // 1000, tilt from 0 to 30, a ground offset of -0.2, and a group size of exactly 1.
            // This entry uses the most common forest pattern: m_inForest true with thresholds from
            // 0 to 1.15.
            var deadTree1 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTree1,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // This is the second forest pattern: m_inForest false with thresholds from 0 to 1. It
            // is shared by deadTree4, deadTree7, deadTreePumpkin2 and deadBush2, and by
            // deadTreePumpkin6, which differs only in group radius.
            var deadTree2 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTree2,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = false,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1f
            };

            // The only plain tree using the band from 1 to 3. Its lower bound of 1 is the value at
            // which the other in-forest entries' ranges (0 to 1.15) already end or nearly end.
            var deadTree3 = new ZoneSystem.ZoneVegetation()
            {
                m_name = "deadtrees",
                m_prefab = _deadTree3,
                m_enable = true,
                m_min = 2f,
                m_max = 5f,
                m_forcePlacement = false,
                m_scaleMin = 0.6f,
                m_scaleMax = 1.5f,
                m_randTilt = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea = Heightmap.BiomeArea.Everything,
                m_blockCheck = true,
                m_snapToStaticSolid = false,
                m_minAltitude = 0f,
                m_maxAltitude = 1000f,
                m_minVegetation = 0f,
                m_maxVegetation = 0f,
                m_minOceanDepth = 0f,
                m_maxOceanDepth = 2f,
                m_minTilt = 0f,
                m_maxTilt = 30f,
                m_terrainDeltaRadius = 0f,
                m_maxTerrainDelta = 2f,
                m_minTerrainDelta = 0f,
                m_snapToWater = false,
                m_groundOffset = -0.2f,
                m_groupSizeMin = 1,
                m_groupSizeMax = 1,
                m_groupRadius = 3f,
                m_inForest = true,
                m_forestTresholdMin = 1f,
                m_forestTresholdMax = 3f
            };

            // This is a copy of deadTree2's settings apart from the prefab.
            var deadTree4 = new ZoneSystem.ZoneVegetation()
            {
                m_name = "deadtrees",
                m_prefab = _deadTree4,
                m_enable = true,
                m_min = 2f,
                m_max = 5f,
                m_forcePlacement = false,
                m_scaleMin = 0.6f,
                m_scaleMax = 1.5f,
                m_randTilt = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea = Heightmap.BiomeArea.Everything,
                m_blockCheck = true,
                m_snapToStaticSolid = false,
                m_minAltitude = 0f,
                m_maxAltitude = 1000f,
                m_minVegetation = 0f,
                m_maxVegetation = 0f,
                m_minOceanDepth = 0f,
                m_maxOceanDepth = 2f,
                m_minTilt = 0f,
                m_maxTilt = 30f,
                m_terrainDeltaRadius = 0f,
                m_maxTerrainDelta = 2f,
                m_minTerrainDelta = 0f,
                m_snapToWater = false,
                m_groundOffset = -0.2f,
                m_groupSizeMin = 1,
                m_groupSizeMax = 1,
                m_groupRadius = 3f,
                m_inForest = false,
                m_forestTresholdMin = 0f,
                m_forestTresholdMax = 1f
            };

            // This entry repeats deadTree1's settings exactly, apart from the prefab.
            var deadTree5 = new ZoneSystem.ZoneVegetation()
            {
                m_name = "deadtrees",
                m_prefab = _deadTree5,
                m_enable = true,
                m_min = 2f,
                m_max = 5f,
                m_forcePlacement = false,
                m_scaleMin = 0.6f,
                m_scaleMax = 1.5f,
                m_randTilt = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea = Heightmap.BiomeArea.Everything,
                m_blockCheck = true,
                m_snapToStaticSolid = false,
                m_minAltitude = 0f,
                m_maxAltitude = 1000f,
                m_minVegetation = 0f,
                m_maxVegetation = 0f,
                m_minOceanDepth = 0f,
                m_maxOceanDepth = 2f,
                m_minTilt = 0f,
                m_maxTilt = 30f,
                m_terrainDeltaRadius = 0f,
                m_maxTerrainDelta = 2f,
                m_minTerrainDelta = 0f,
                m_snapToWater = false,
                m_groundOffset = -0.2f,
                m_groupSizeMin = 1,
                m_groupSizeMax = 1,
                m_groupRadius = 3f,
                m_inForest = true,
                m_forestTresholdMin = 0f,
                m_forestTresholdMax = 1.15f
            };

            // deadTree6 is also a copy of deadTree1's settings.
            var deadTree6 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTree6,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // This entry matches deadTree2 and deadTree4.
            var deadTree7 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTree7,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = false,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1f
            };

            // This pumpkin entry uses the 1 to 3 forest band, the same one used by deadTree3.
            var deadTreePumpkin1 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTreePumpkin1,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = true,
                m_forestTresholdMin     = 1f,
                m_forestTresholdMax     = 3f
            };

            // Same forest and radius settings as deadTree2.
            var deadTreePumpkin2 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTreePumpkin2,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = false,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1f
            };

            // Same settings as deadTree1.
            var deadTreePumpkin3 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTreePumpkin3,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // This combination appears in no other entry: m_inForest is false, yet the upper
            // threshold is 1.15 instead of 1, and m_groupRadius is 0 instead of 3.
            var deadTreePumpkin4 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTreePumpkin4,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 0f,
                m_inForest              = false,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // This is a copy of deadTree1's settings apart from the prefab.
            var deadTreePumpkin5 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadtrees",
                m_prefab                = _deadTreePumpkin5,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 3f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // Forest settings match deadTree2, but m_groupRadius is 0, like the other pumpkin4
            // entry and the bushes.
            var deadTreePumpkin6 = new ZoneSystem.ZoneVegetation()
            {
                m_name = "deadtrees",
                m_prefab = _deadTreePumpkin6,
                m_enable = true,
                m_min = 2f,
                m_max = 5f,
                m_forcePlacement = false,
                m_scaleMin = 0.6f,
                m_scaleMax = 1.5f,
                m_randTilt = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea = Heightmap.BiomeArea.Everything,
                m_blockCheck = true,
                m_snapToStaticSolid = false,
                m_minAltitude = 0f,
                m_maxAltitude = 1000f,
                m_minVegetation = 0f,
                m_maxVegetation = 0f,
                m_minOceanDepth = 0f,
                m_maxOceanDepth = 2f,
                m_minTilt = 0f,
                m_maxTilt = 30f,
                m_terrainDeltaRadius = 0f,
                m_maxTerrainDelta = 2f,
                m_minTerrainDelta = 0f,
                m_snapToWater = false,
                m_groundOffset = -0.2f,
                m_groupSizeMin = 1,
                m_groupSizeMax = 1,
                m_groupRadius = 0f,
                m_inForest = false,
                m_forestTresholdMin = 0f,
                m_forestTresholdMax = 1f
            };

            // The bushes use the name deadbushes instead of deadtrees and set m_groupRadius to 0.
            // Otherwise this entry matches deadTree1.
            var deadBush1 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadbushes",
                m_prefab                = _deadBush1,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 0f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // This is the bush counterpart of the deadTree2 pattern: m_inForest false, thresholds
            // from 0 to 1, and radius 0.
            var deadBush2 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadbushes",
                m_prefab                = _deadBush2,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 0f,
                m_inForest              = false,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1f
            };

            // Same settings as deadBush1.
            var deadBush3 = new ZoneSystem.ZoneVegetation()
            {
                m_name                  = "deadbushes",
                m_prefab                = _deadBush3,
                m_enable                = true,
                m_min                   = 2f,
                m_max                   = 5f,
                m_forcePlacement        = false,
                m_scaleMin              = 0.6f,
                m_scaleMax              = 1.5f,
                m_randTilt              = 4f,
                m_chanceToUseGroundTilt = 0.1f,
                m_biome                 = Heightmap.Biome.Meadows | Heightmap.Biome.Swamp | Heightmap.Biome.BlackForest | Heightmap.Biome.Plains | Heightmap.Biome.Mistlands,
                m_biomeArea             = Heightmap.BiomeArea.Everything,
                m_blockCheck            = true,
                m_snapToStaticSolid     = false,
                m_minAltitude           = 0f,
                m_maxAltitude           = 1000f,
                m_minVegetation         = 0f,
                m_maxVegetation         = 0f,
                m_minOceanDepth         = 0f,
                m_maxOceanDepth         = 2f,
                m_minTilt               = 0f,
                m_maxTilt               = 30f,
                m_terrainDeltaRadius    = 0f,
                m_maxTerrainDelta       = 2f,
                m_minTerrainDelta       = 0f,
                m_snapToWater           = false,
                m_groundOffset          = -0.2f,
                m_groupSizeMin          = 1,
                m_groupSizeMax          = 1,
                m_groupRadius           = 0f,
                m_inForest              = true,
                m_forestTresholdMin     = 0f,
                m_forestTresholdMax     = 1.15f
            };

            // These are the exact objects later appended to the game's list. Keeping them here
            // lets the next call find and remove them.
            _vegetationList.Add(deadTree1);
            _vegetationList.Add(deadTree2);
            _vegetationList.Add(deadTree3);
            _vegetationList.Add(deadTree4);
            _vegetationList.Add(deadTree5);
            _vegetationList.Add(deadTree6);
            _vegetationList.Add(deadTree7);
            _vegetationList.Add(deadTreePumpkin1);
            _vegetationList.Add(deadTreePumpkin2);
            _vegetationList.Add(deadTreePumpkin3);
            _vegetationList.Add(deadTreePumpkin4);
            _vegetationList.Add(deadTreePumpkin5);
            _vegetationList.Add(deadTreePumpkin6);
            _vegetationList.Add(deadBush1);
            _vegetationList.Add(deadBush2);
            _vegetationList.Add(deadBush3);

            // The entries are appended after whatever the game list already holds, in the order
            // they were added to _vegetationList above.
            foreach (var zoneVegetation in _vegetationList)
            {
                // The game list and _vegetationList now share the same instances. This is what
                // lets the removal step at the top of the next call find them.
                zoneSystem.m_vegetation.Add(zoneVegetation);
            }

        } //End SetupVegetation


        /// <summary>
        /// Reads an embedded resource from this plugin's assembly and turns it into an AssetBundle.
        /// Awake is the only caller, and it calls this once.
        /// </summary>
        private static AssetBundle GetAssetBundleFromResources(string filename)
        {
            // The method is called from inside this assembly, so this is the plugin's own
            // assembly, where the bundle is embedded.
            var execAssembly = Assembly.GetExecutingAssembly();

            // This is a suffix match on the full manifest name. A name such as
            // "Root.hallowheimbundle" matches, but so would any other resource ending in the same
            // text. Single throws if no name matches or if more than one does, and the exception
            // then propagates out of Awake.
            var resourceName = execAssembly.GetManifestResourceNames().Single(x => x.EndsWith(filename));
            // The stream stays open: the bundle reads its assets from it after this method returns.
            var stream = execAssembly.GetManifestResourceStream(resourceName);
            // The returned bundle is stored by Awake in _halloweenBundle and reused by
            // RegisterPrefabs.
            return AssetBundle.LoadFromStream(stream);
        } //End GetAssetBundleFromResources

        #endregion

        #region [Patches]
        /// <summary>
        /// The class-level HarmonyPatch attribute lets PatchAll in Awake find the two patch methods
        /// here. Being nested lets it call Plugin's private static methods.
        /// </summary>
        [HarmonyPatch]
        private static class Patches
        {
            /// <summary>
            /// The postfix runs after the original ZNetScene.Awake, so the scene's prefab list is
            /// already filled when RegisterPrefabs needs to look up Wood.
            /// </summary>
            [HarmonyPatch(typeof(ZNetScene), "Awake")]
            [HarmonyPostfix]
            private static void Awake_Postfix(ZNetScene __instance)
            {
                // RegisterPrefabs runs only for a real scene with at least one prefab in
                // m_prefabs. An empty scene is left untouched, so none of the registrations or
                // drop edits happen for it.
                if (__instance == null || __instance.m_prefabs.Count <= 0)
                {
                    return;
                }

                // Runs once per qualifying ZNetScene.Awake, and each run loads the effect assets
                // from the bundle again.
                RegisterPrefabs(__instance);
            }


            // Amount of Vegetation spawned is configured in ZoneSystem
            [HarmonyPatch(typeof(ZoneSystem), "ValidateVegetation")]
            [HarmonyPrefix]
            private static void ValidateVegetation_Prefix(ZoneSystem __instance)
            {
                // Every call to ValidateVegetation rebuilds the mod's entries on the same
                // ZoneSystem instance. The removal step inside SetupVegetation keeps repeated
                // calls from stacking duplicates.
                SetupVegetation(__instance);
            }
        }
        #endregion
    }
}
