/*
 * Plays the example game's jobs end to end: each test starts a scene with Game.Start, drives it
 * through text commands given to Run (wait, hold, press, click, drag) and asserts on the player,
 * inventory, entities, UI text and scene objects. Player, Inventory, Place, Aim, Find and Text
 * come from the SceneTest base. Game.Run returns the command's printed line, which some tests
 * check directly. Several tests call Game.Start a second time to switch scenes or to restart one,
 * and the saving tests depend on inventory and upgrades outliving that restart.
 */
using System.Linq;
using Entities;
using Example;
using Fighting;
using Items;
using Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test a job of the game, each run from the example's scenes with the example's commands.
    /// </summary>
    public class JobTests : SceneTest
    {
        [Fact]
        public void WalkAndDashStopAtTheWallWithRunAndIdleSprites()
        {
            Game.Start("Housing");
            var sprite = Player.GetComponent<SpriteRenderer>();
            // The sprite is read right after three held steps of D, while the player is still
            // moving, so it must be a run frame.
            Run("wait 60", "hold D 3");
            Assert.StartsWith("Mage_run", sprite.sprite.name);
            // Space dashes, and the twenty steps after it let the dash play out before the
            // position and idle sprite are checked.
            Run("press Space", "wait 20");
            // The dash goes far, but not into the wall at x = 2.
            Assert.InRange(Player.transform.position.x, 1.8f, 2f);
            // The dash also shows in the UI: the Dash Mask's width must have fallen below 40.
            Assert.True(GameObject.Find("Dash Mask").GetComponent<RectTransform>().sizeDelta.x < 40);
            Assert.StartsWith("Mage_idle", sprite.sprite.name);
            // The main camera must have followed the player past x = 1.5.
            Assert.True(Camera.main.transform.position.x > 1.5f);
        }

        [Fact]
        public void SpellKeyCastsWithManaAndCooldownButNotInSolo()
        {
            Game.Start("Housing");
            // Housing is the solo scene, and the spell key makes no projectile there.
            Run("press 1");
            Assert.Null(Find<Projectile>());
            Game.Start("Multiplayer");
            var sprite = Player.GetComponent<SpriteRenderer>();
            Inventory.Equip(Object.FindObjectOfType<ItemDatabase>().GetSpell(304), 1);
            Run("press 1");
            Assert.InRange(Player.CurrentStats["mp"], 90, 92);
            Assert.StartsWith("Mage_attack2", sprite.sprite.name);
            // The slot's own cooldown, then the global one.
            Run("press 1", "press 2");
            // Only the first cast may exist; a second Projectile here would mean one of the two
            // cooldowns did not hold.
            Assert.Single(Object.FindObjectsOfType<Projectile>());
            Assert.Null(Find<Effect>());
            // With mp at 5 and 60 steps waited, key 1 must cast nothing and leave the sprite idle.
            Player.CurrentStats["mp"] = 5;
            Run("wait 60", "press 1");
            Assert.Null(Find<Projectile>());
            Assert.StartsWith("Mage_idle", sprite.sprite.name);
        }

        [Fact]
        public void FireballExplodesIntoAZoneThatHurtsTheBossByElementAndDefence()
        {
            Game.Start("Multiplayer");
            var boss = Find<Boss>();
            Place(Player, 5, 1);
            Run("wait 60");
            Aim(boss.transform.position);
            Run("press 1", "wait 40");
            // Expected hit: base 20 raised by power 11% to 22.2, doubled for Fire on Earth to 44.4
            // (factor 2, as RuleTests checks), then scaled by the resistance factor of defence 20.
            float damage = (20 + 20 * 11 / 100f) * DamageManager.GetElementFactor(Element.Fire, Element.Earth) *
                           DamageManager.GetResistanceFactor(20);
            // Counted from the boss's 300 hp, the loss must lie between 1.1 below and 0.1 above
            // that value.
            Assert.InRange(300 - boss.CurrentStats["hp"], damage - 1.1f, damage + 0.1f);
            // Past its range over the wall in the same step, a fireball still makes one hit zone.
            Run("wait 30");
            // The fireball is instantiated at x = -7 and moved to x = 2.5 before Spawn, so its
            // first step already puts it past its range and over the wall.
            var shot = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Spells/Fireball"),
                new Vector3(-7, 0, 22.25f), Quaternion.identity);
            shot.transform.position = new Vector3(2.5f, 0, 22.25f);
            shot.GetComponent<Unity.Netcode.NetworkObject>().Spawn();
            Run("wait 1");
            // Exactly one Zone, even though range and wall are both crossed in that step.
            Assert.Single(Object.FindObjectsOfType<Zone>());
        }

        [Fact]
        public void DeadPlayerRespawnsFullAndStatsRegenerate()
        {
            Game.Start("Multiplayer");
            // Placed at (0, 6) first, so the respawn point checked below differs from where the
            // player died.
            Place(Player, 0, 6);
            // 1000 neutral damage kills the player; one step later it must be back at the spawn
            // with hp equal to its base.
            Player.TakeDamage(1000, Element.Neutral);
            Run("wait 1");
            Assert.Equal(new Vector3(-7.5f, 1, 22.25f), Player.transform.position);
            Assert.Equal(Player.BaseStats["hp"], Player.CurrentStats["hp"]);
            Player.SetStat("hp", 50);
            Player.SetStat("mp", 50);
            // The HP bar text shows current over base hp.
            Assert.Equal("50 / 120", Text("StatBars/HP/Text"));
            // In 51 steps each of hp and mp must regenerate at least 2 points, from 50 to 52.
            Run("wait 51");
            Assert.True(Player.CurrentStats["hp"] >= 52);
            Assert.True(Player.CurrentStats["mp"] >= 52);
        }

        [Fact]
        public void BossFollowsAttacksResetsAndShowsItsHealth()
        {
            Game.Start("Multiplayer");
            var boss = Find<Boss>();
            var player = Player;
            float lowest = player.CurrentStats["hp"];
            // The lowest hp is tracked through OnStatsChange, so a boss hit still counts even if
            // regeneration refills hp before the assertion.
            player.OnStatsChange += () => lowest = Mathf.Min(lowest, player.CurrentStats["hp"]);
            // From (8, 2) the player draws the boss: after 300 steps the boss must be left of x =
            // 11 and have cost the player hp.
            Place(player, 8, 2);
            Run("wait 300");
            Assert.True(boss.transform.position.x < 11);
            Assert.True(lowest < player.BaseStats["hp"]);
            // Half of the boss's 300 hp should halve the health bar: 933 / 2 = 466.5, compared to
            // one decimal place.
            boss.CurrentStats["hp"] = 150;
            Run("wait 1");
            Assert.Equal(933 / 2f, boss.transform.Find("Boss Bar/HealthBar").GetComponent<RectTransform>().sizeDelta.x, 1);
            // Moved to x = 40, the boss must be back at (12, 1) one step later with its 300 hp
            // restored.
            Place(boss, 40, 1);
            Run("wait 1");
            Assert.Equal(new Vector3(12, 1, 22.25f), boss.transform.position);
            Assert.Equal(300, boss.CurrentStats["hp"]);
        }

        [Fact]
        public void KilledBossLootsItemsAndXpAndSendsPlayersBack()
        {
            Game.Start("Multiplayer");
            var boss = Find<Boss>();
            Place(Player, 0, 6);
            // 10000 damage kills the boss; one step later it is destroyed, so the Unity object
            // compares as false.
            boss.TakeDamage(10000, Element.Neutral);
            Run("wait 1");
            Assert.False(boss);
            Assert.Equal(new Vector3(-7.5f, 1, 22.25f), Player.transform.position);
            Assert.Equal(2, Inventory.GetAmount(225));
            Assert.Equal(1, Inventory.GetAmount(212));
            // Level 2 with 50 XP and 1 skill point: the boss gives 150 XP, of which the first
            // level takes 100, as EachLevelTakesMoreXpAndGivesASkillPoint shows.
            Assert.Equal((2, 50, 1), (Inventory.Level, Inventory.Xp, Inventory.SkillPoints));
        }

        [Fact]
        public void InventoryEquipsDrinksFavoursAndPutsSpellsOnTheBar()
        {
            Game.Start("Housing");
            Inventory.Loot(5);
            Inventory.Loot(100);
            Run("click Inventory/1");
            Assert.Equal(120, Player.CurrentStats["mp"]);
            Assert.Equal("Gem Necklace", Text("Tooltip/Name"));
            Player.SetStat("hp", 50);
            Run("click Inventory/1");
            Assert.Equal(100, Player.CurrentStats["hp"]);
            // A right click opens the ItemMenu for slot 0, and its Favorite button shows the
            // slot's Favorite marker.
            Run("click Inventory/0 right", "click ItemMenu/Favorite");
            Assert.True(Game.Find("Inventory/0/Favorite").activeSelf);
            // Dragging slot 0 onto SpellBar/Slots/3 fills Spells[2], so the bar's child names run
            // one above the Spells index.
            Run("drag Inventory/0 SpellBar/Slots/3");
            Assert.Equal("Fireball", Inventory.Spells[2].Name);
            Assert.Equal("10", Text("SpellBar/Slots/3/ManaCost"));
        }

        [Fact]
        public void BossTeleportItemMovesEveryPlayer()
        {
            Game.Start("Multiplayer");
            // Using item 110 from slot 1 moves the player to (6, 1) and uses it up, leaving 0.
            Inventory.Loot(110);
            Run("click Inventory/1");
            Assert.Equal(new Vector3(6, 1, 22.25f), Player.transform.position);
            Assert.Equal(0, Inventory.GetAmount(110));
        }

        [Fact]
        public void WorkbenchCraftsInTimeAndOpensGeodes()
        {
            Game.Start("Housing");
            // Three of item 225 and one each of 212 and 213 are looted, and the player stands by
            // the workbench at (-4, 1) for E to open its panel.
            Inventory.Loot(225, 3);
            Inventory.Loot(212);
            Inventory.Loot(213);
            Place(Player, -4, 1);
            // In order: open the panel, click Geode twice, pick recipe 0 from the scroll list,
            // craft, click Geode again. The path with spaces is quoted so it stays one argument.
            Run("wait 1", "press E", "click WorkbenchPanel/Geode", "click WorkbenchPanel/Geode",
                "click \"WorkbenchPanel/Scroll View/Viewport/Content/0\"", "click WorkbenchPanel/Craft", "click WorkbenchPanel/Geode");
            // Two of the three 225 are used at once, though the results only come after waiting.
            Assert.Equal(1, Inventory.GetAmount(225));
            Run("wait 250");
            // Item 100 appears after 250 steps, so workbench crafting takes time.
            Assert.Equal(1, Inventory.GetAmount(100));
            Run("wait 250");
            // Range(212, 4) sums the amounts of ids 212 to 215, which must total 2 after 250 more
            // steps.
            Assert.Equal(2, Enumerable.Range(212, 4).Sum(Inventory.GetAmount));
        }

        [Fact]
        public void WorkshopCraftsAtOnce()
        {
            Game.Start("Housing");
            // Two of 214 and one 215 are looted; at (0, 2) E opens the workshop.
            Inventory.Loot(214, 2);
            Inventory.Loot(215);
            Place(Player, 0, 2);
            Run("wait 1", "press E", "click WorkshopPanel/Content/0", "click WorkshopPanel/Craft");
            // Without any wait, item 5 is made and both 214 are used.
            Assert.Equal(1, Inventory.GetAmount(5));
            Assert.Equal(0, Inventory.GetAmount(214));
        }

        [Fact]
        public void LaboratoryRefundsASpellAlreadyOwned()
        {
            Game.Start("Housing");
            // At (0, -2) E opens the laboratory, and recipe 0 of tier 1 is chosen.
            Inventory.Loot(212);
            Place(Player, 0, -2);
            Run("wait 1", "press E", "click LaboratoryPanel/Tier1/0");
            Assert.Equal("Tier 1", Text("LaboratoryPanel/Item Tier"));
            Run("click LaboratoryPanel/Craft");
            // After crafting, the single 212 is still there and two of item 300 exist; tier 2 then
            // lists two entries.
            Assert.Equal(1, Inventory.GetAmount(212));
            Assert.Equal(2, Inventory.GetAmount(300));
            Assert.Equal(2, Game.Find("LaboratoryPanel/Tier2").transform.childCount);
        }

        [Fact]
        public void BuildingPromptAndPanelFollowTheInteractKey()
        {
            Game.Start("Housing");
            // Canvas.enabled stands for whether the workbench panel is open.
            var canvas = Game.Find("WorkbenchPanel").GetComponent<Canvas>();
            Place(Player, -4, 1);
            Run("wait 1");
            // The prompt is the key, two spaces and the building's name, and it is empty while a
            // panel is open.
            Assert.Equal("E  Workbench", Text("KeyPrompt"));
            Run("press E");
            Assert.True(canvas.enabled);
            Assert.Equal("", Text("KeyPrompt"));
            Run("press E");
            Assert.False(canvas.enabled);
            // In the Multiplayer scene the forge at (-4, -1) gives the same kind of prompt, which
            // returns once E closes the panel.
            Game.Start("Multiplayer");
            Place(Player, -4, -1);
            Run("wait 1");
            Assert.Equal("E  Forge", Text("KeyPrompt"));
            Run("press E");
            Assert.Equal("", Text("KeyPrompt"));
            Run("press E");
            Assert.Equal("E  Forge", Text("KeyPrompt"));
        }

        [Fact]
        public void ZonesSwitchTheMusicAndTheBossZoneTheSky()
        {
            Game.Start("Multiplayer");
            // Zone 1's AudioSources are fetched once; index 0 is the one checked to play and to
            // stop.
            var zone = Game.Find("Zones/1").GetComponents<AudioSource>();
            // After 200 steps at the spawn, zone 1's music plays and the ZonePanel animator's
            // Activate flag is set.
            Run("wait 200");
            Assert.True(zone[0].isPlaying);
            Assert.True(Game.Find("ZonePanel").GetComponent<Animator>().GetBool("Activate"));
            // Moving to (9, 5) enters the boss zone: zone 1's music stops, the boss zone's plays,
            // and the sky turns to boss_sky.
            Place(Player, 9, 5);
            Run("wait 200");
            Assert.False(zone[0].isPlaying);
            Assert.True(Game.Find("Final Boss zone").GetComponent<AudioSource>().isPlaying);
            Assert.Equal("boss_sky", Game.Find("SkyBackground").GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void MinimapTogglesFollowsTheCameraAndEntitiesHaveLabels()
        {
            Game.Start("Multiplayer");
            var frame = Game.Find("Minimap/Frame").GetComponent<Animator>();
            // M toggles the minimap frame's isOpen flag, open and then closed.
            Run("press M");
            Assert.True(frame.GetBool("isOpen"));
            Run("press M");
            Assert.False(frame.GetBool("isOpen"));
            // The map dots' local position is stored, then must change after 20 steps of holding
            // W, as the minimap follows the camera.
            Vector3 map = Game.Find("Minimap/MapDots").transform.localPosition;
            Run("hold W 20");
            Assert.NotEqual(map, Game.Find("Minimap/MapDots").transform.localPosition);
            // The map image is written from the tilemaps: the four wall tiles are its only opaque pixels.
            Texture2D image = Resources.Load<Sprite>("Maps/multi").texture;
            Assert.Equal((16, 32), (image.width, image.height));
            Assert.Equal(4, image.GetPixels().Count(pixel => pixel.a > 0));
            // Each EntityInfo's Name text is gathered. The query is lazy, so each Contains below
            // runs it again.
            var labels = Object.FindObjectsOfType<UI.Fighting.EntityInfo>().Select(l => l.transform.Find("Name")
                .GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Contains("Stone Golem", labels);
            // At least one label must be one of the names in Shared.Names.
            Assert.Contains(labels, Shared.Names.Contains);
            Assert.NotNull(GameObject.Find("Local player dot"));
        }

        [Fact]
        public void ProgressIsSavedAcrossRuns()
        {
            Game.Start("Housing");
            // Four of item 213 and 120 XP are gained, then Housing is started again.
            Inventory.Loot(213, 4);
            Inventory.GainXp(120);
            Game.Start("Housing");
            Assert.Equal(4, Inventory.GetAmount(213));
            // 120 XP makes level 2 with 20 left, since the first level takes 100, and both the
            // level and the items survive the restart.
            Assert.Equal((2, 20), (Inventory.Level, Inventory.Xp));
        }

        [Fact]
        public void SkillPointsBuySavedStatUpgrades()
        {
            Game.Start("Housing");
            // 100 XP gives level 2 and one skill point, spent by clicking the hp skill.
            Inventory.GainXp(100);
            Run("click Skills/hp");
            Assert.Equal(0, Inventory.SkillPoints);
            // The hp upgrade raises base hp to 125, and one step after a restart it must still be
            // 125.
            Assert.Equal(125, Player.BaseStats["hp"]);
            Game.Start("Housing");
            Run("wait 1");
            Assert.Equal(125, Player.BaseStats["hp"]);
        }

        [Fact]
        public void SessionMenuShowsCodeAndNameMovesDumbPlayerLeavesAndQuits()
        {
            Game.Start("Multiplayer");
            // Clicking Leave before Escape has opened the menu must leave the Multiplayer scene in
            // place.
            Run("click Menu/Leave");
            Assert.Equal("Multiplayer", SceneManager.GetActiveScene().name);
            Run("press Escape");
            // show Menu starts with a position while the menu is shown and with hidden after the
            // second Escape.
            Assert.StartsWith("Menu pos=", Game.Run("show Menu"));
            // The session code has six characters, and clicking the code button reports it as
            // copied to the clipboard.
            string code = Text("CodeBtn/Text");
            Assert.Equal(6, code.Length);
            Assert.EndsWith($"clipboard=\"{code}\"", Game.Run("click Menu/CodeBtn"));
            Run("press Escape");
            Assert.StartsWith("Menu hidden", Game.Run("show Menu"));
            // A third Escape reopens the menu, so Quit and Leave below can be clicked.
            Run("press Escape");
            Assert.Contains(Player.entityName, Shared.Names);
            // The DumbPlayer moves with D as the player does, checked past x = -7.
            var dumb = Game.Find("DumbPlayer").transform;
            Run("hold D 10");
            Assert.True(dumb.position.x > -7);
            // Quit raises EngineLoop.QuitRequested while the test keeps running, and Leave then
            // loads Housing in solo mode.
            Run("click Menu/Quit");
            Assert.True(EngineLoop.QuitRequested);
            Run("click Menu/Leave");
            Assert.Equal("Housing", SceneManager.GetActiveScene().name);
            Assert.True(Tools.IsSolo);
        }
    }
}
