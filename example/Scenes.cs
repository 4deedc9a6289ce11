using System.Collections.Generic;
using Entities;
using Fighting;
using Housing;
using Items;
using Minimap;
using Movement;
using Multiplayer;
using Music;
using UI;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The two scenes, as their scene files would hold them: only the objects, names and children that the
    /// scripts look up.
    /// </summary>
    internal static class Scenes
    {
        private const float Ground = 22.25f;
        private static ItemDatabase _items;
        private static RecipeDatabase _recipes;
        private static Tilemap _terrain, _decoration;

        public static void Housing()
        {
            Common(0);
            Prefabs.Player(Obj("Player"), true);
            Building("Workbench", -4, 0, WorkbenchPanel());
            Building("Workshop", 0, 3, WorkshopPanel());
            Building("Laboratory", 0, -3, LaboratoryPanel());
        }

        public static void Multiplayer()
        {
            if (NetworkManager.Singleton == null)
            {
                var manager = Obj("NetworkManager");
                manager.AddComponent<NetworkManager>().NetworkConfig.PlayerPrefab =
                    Resources.Load<GameObject>("Prefabs/Player");
                manager.AddComponent<DontDestroyOnLoadManager>();
            }

            Transform canvas = Common(Ground);
            // The session menu, hidden until the menu key shows it.
            var menu = Obj("Menu", canvas);
            menu.AddComponent<Canvas>().enabled = false;
            menu.AddComponent<MultiplayerManager>();
            Text("Text", Button("CodeBtn", menu.transform, MultiplayerManager.CopyCode).transform);
            Button("Leave", menu.transform, MultiplayerManager.Leave);
            Button("Quit", menu.transform, MultiplayerManager.Quit);
            var bars = Obj("StatBars", canvas);
            Text("Text", Slider("HP", bars.transform).transform);
            Text("Text", Slider("MP", bars.transform).transform);
            bars.AddComponent<StatBars>();
            var minimap = Obj("Minimap", canvas);
            Obj("Frame", minimap.transform).AddComponent<Animator>();
            Obj("MapDots", minimap.transform);
            Add<Minimap.Minimap>(minimap, ("tilemaps", new List<Tilemap> { _terrain, _decoration }),
                ("bounds", new BoundsInt(-16, -8, 0, 32, 16, 1)), ("buildMap", true));
            Obj("LoadingScreen").AddComponent<Canvas>();
            var zonePanel = Obj("ZonePanel", canvas).AddComponent<Animator>();

            var music = Add<BackgroundMusic>(Obj("Music"), ("tracks", new AudioSource[0]));
            var sky = Obj("SkyBackground");
            sky.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("sprites/Background/sky");
            Add<Background>(sky, ("baseBackground", Resources.Load<Sprite>("sprites/Background/sky")),
                ("bossBackground", Resources.Load<Sprite>("sprites/Background/boss_sky")));

            var zone = Obj("1", Obj("Zones").transform, -5, 1, Ground);
            zone.tag = "Zone";
            Box(zone, 12, 10, true);
            Track(zone, "Forest", 60);
            Track(zone, "Forest night", 60);
            Add<Minimap.Zone>(zone, ("respawnPoint", new Vector3(-7.5f, 1, Ground)), ("panel", zonePanel),
                ("music", music));
            var finalZone = Obj("Final Boss zone", null, 12, 1, Ground);
            Box(finalZone, 8, 8, true);
            Add<FinalBossZone>(finalZone, ("bossTrack", new[] { Track(finalZone, "Boss theme", 90) }), ("music", music));

            Boss();
            var dumb = Obj("DumbPlayer", null, -7.5f, -4, Ground);
            dumb.AddComponent<NetworkObject>();
            dumb.AddComponent<Rigidbody2D>();
            dumb.AddComponent<NetworkRigidbody2D>();
            dumb.AddComponent<DumbPlayer>();
        }

        private static void Boss()
        {
            var boss = Obj("Boss", null, 12, 1, Ground);
            boss.AddComponent<NetworkObject>();
            boss.AddComponent<SpriteRenderer>();
            Add<CustomAnimator>(boss, ("isControlledByServer", true));
            Box(boss, 1.5f, 1.5f, false);
            Obj("Pivot", boss.transform);
            var bar = Obj("Boss Bar", boss.transform);
            Text("Text", Obj("HealthBar", bar.transform).transform);
            Text("BossName", bar.transform);
            Add<Boss>(boss, ("stats", "hp +300, def +20, power +15, spd +2, hp-regen +1"), ("element", Element.Earth),
                ("entityName", "Stone Golem"), ("height", 2f), ("walkAnimation", "Boss_walk"),
                ("idleAnimation", "Boss_idle"), ("attackAnimation", "Boss_attack"), ("attackRange", 2.5f),
                ("attackCooldown", 2f), ("detectionRange", 6f),
                ("loot", new List<Monster.Loot> { new Monster.Loot { itemId = 225, amount = 2 }, new Monster.Loot { itemId = 212 } }),
                ("xp", 150), ("teleportAnimation", "Boss_teleport"), ("maxRange", 18f), ("attackAnimationDelay", 0.3f),
                ("teleportationAnimationDelay", 0.5f), ("teleportationRangeTrigger", 14), ("teleportationRange", 3),
                ("bossRangeAttack", 4f), ("bossProjectileDelay", 0.3f),
                ("attackPrefabs", new List<GameObject> { Prefabs.BossProjectile, Prefabs.FrontAttack }));
        }

        /// <summary>
        /// What both scenes hold: camera, data, tilemaps with a wall, key prompt, message, dash mask, spell
        /// bar, inventory with its tooltip, item menu and skill buttons.
        /// </summary>
        private static Transform Common(float ground)
        {
            var camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraFollow>();
            var databases = Obj("Databases");
            _items = databases.AddComponent<ItemDatabase>();
            _recipes = databases.AddComponent<RecipeDatabase>();
            _terrain = Obj("Terrain").AddComponent<Tilemap>();
            _decoration = Obj("Decoration (col)").AddComponent<Tilemap>();
            var wall = new Tile { name = "wall" };
            for (var y = -2; y <= 1; y++) _terrain.SetTile(new Vector3Int(2, y, (int) ground), wall);
            _decoration.SetTile(new Vector3Int(-3, 4, (int) ground), new Tile { name = "rock" });

            Transform canvas = Obj("SceneCanvas").AddComponent<Canvas>().transform;
            Text("KeyPrompt", canvas);
            Text("Message", canvas);
            Obj("Dash Mask", canvas);
            var spellBar = Obj("SpellBar", canvas);
            spellBar.AddComponent<SpellBar>();
            Image("Frame", spellBar.transform);
            var spellSlots = Obj("Slots", spellBar.transform);
            for (var i = 0; i < 5; i++)
            {
                var slot = Obj((i + 1).ToString(), spellSlots.transform);
                slot.tag = "SpellBar";
                slot.AddComponent<Image>();
                Text("ManaCost", slot.transform);
                Text("CD", slot.transform);
                Add<SpellIcon>(slot, ("_index", i));
            }

            var tooltip = Obj("Tooltip", canvas).AddComponent<Tooltip>();
            foreach (var line in new[] { "Name", "Tier", "Stats" }) Text(line, tooltip.transform);
            tooltip.gameObject.SetActive(false);
            var menu = Obj("ItemMenu", canvas).AddComponent<ItemMenu>();
            Text("Name", menu.transform);
            Button("Favorite", menu.transform, menu.ToggleFavorite);
            menu.gameObject.SetActive(false);
            var panel = Obj("Inventory", canvas);
            var slots = new UIItem[16];
            for (var i = 0; i < slots.Length; i++)
            {
                var slot = Obj(i.ToString(), panel.transform);
                slot.AddComponent<Image>();
                slot.AddComponent<CanvasGroup>();
                Image("Rarity", slot.transform);
                Image("Favorite", slot.transform);
                Text("Amount", slot.transform);
                slots[i] = slot.AddComponent<UIItem>();
            }

            var inventory = Add<Inventory>(panel, ("itemDatabase", _items), ("slots", slots), ("tooltip", tooltip),
                ("itemMenu", menu));
            var skills = Obj("Skills", canvas);
            foreach (var stat in new[] { "hp", "mp", "power", "spd" })
                Button(stat, skills.transform, () => inventory.UpgradeStat(stat));
            return canvas;
        }

        private static void Building(string name, float x, float y, Canvas panel)
        {
            Add<Building>(Obj(name, null, x, y), ("canvas", panel));
        }

        private static Canvas WorkbenchPanel()
        {
            var panel = Obj("WorkbenchPanel");
            var canvas = panel.AddComponent<Canvas>();
            Text("Geode Number", panel.transform);
            var recipe = Obj("Recipe Panel", panel.transform);
            Image("Selected Item", recipe.transform);
            Text("Item Name", recipe.transform);
            Obj("Ingredients", recipe.transform);
            Obj("Content", Obj("Viewport", Obj("Scroll View", panel.transform).transform).transform);
            var bars = new Slider[3];
            var images = new Image[3];
            for (var i = 0; i < 3; i++)
            {
                bars[i] = Slider("Progress" + i, panel.transform);
                images[i] = Image("Image", bars[i].transform);
            }

            var workbench = Add<Workbench>(panel, ("progressBars", bars), ("_progressImages", images));
            Button("Geode", panel.transform, workbench.OpenGeode);
            Button("Craft", panel.transform, workbench.Craft);
            return canvas;
        }

        private static Canvas WorkshopPanel()
        {
            var panel = Obj("WorkshopPanel");
            var canvas = panel.AddComponent<Canvas>();
            Obj("RecipeZone", panel.transform);
            var craft = Obj("Craft", panel.transform);
            craft.AddComponent<Button>();
            Add<Workshop>(panel, ("Content", Obj("Content", panel.transform).transform), ("prefabOfItemChoice", Prefabs.WorkshopChoice),
                ("prefabOfIngredient", Prefabs.WorkshopIngredient), ("recipeDatabase", _recipes),
                ("itemDatabase", _items), ("craftButton", craft));
            return canvas;
        }

        private static Canvas LaboratoryPanel()
        {
            var panel = Obj("LaboratoryPanel");
            var canvas = panel.AddComponent<Canvas>();
            Image("Selected Item", panel.transform);
            Obj("RecipeZone", panel.transform);
            Text("Item Name", panel.transform);
            Text("Item Tier", panel.transform);
            var craft = Obj("Craft", panel.transform);
            craft.AddComponent<Button>();
            Add<Laboratory>(panel, ("Content1", Obj("Tier1", panel.transform).transform),
                ("Content2", Obj("Tier2", panel.transform).transform), ("Content3", Obj("Tier3", panel.transform).transform),
                ("prefabOfItemChoice", Prefabs.LabChoice), ("prefabOfIngredient", Prefabs.LabIngredient),
                ("recipeDatabase", _recipes), ("itemDatabase", _items), ("craftButton", craft));
            return canvas;
        }
    }
}
