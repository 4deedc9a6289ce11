/*
 * Checks the rules the gameplay rests on, one group per test: stat parsing and arithmetic, damage
 * factors, upgrade costs and saves, pathfinding over tilemap walls, facings and isometric
 * positions, animation frames, recipes, levelling, save files, timed effects, spells and command
 * errors. The plain rules are built directly as Stats, FlatStats, Upgrade or a Walker entity. The
 * rest start a scene and drive it through Run, as JobTests does. JobTests relies on several
 * numbers fixed here, such as the Fire against Earth factor and the first level's 100 XP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entities;
using Example;
using Fighting;
using Items;
using Movement;
using Saves;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests : SceneTest
    {
        [Fact]
        public void StatsParseFlattenAndPrint()
        {
            // Each comma-separated part is a name and a value; a trailing % marks a percentage,
            // otherwise the value is flat.
            var stats = new Stats("power 10, hp 5%, hp-regen 2");
            Assert.Equal((Stats.Type.Flat, 10f), stats["power"]);
            Assert.Equal((Stats.Type.Percent, 5f), stats["hp"]);
            // Flattening against base hp 200 turns 5% into 10, while flat power 10 and hp-regen 2
            // pass through.
            FlatStats flat = stats.Flatten(new FlatStats(new Stats("hp 200")));
            Assert.Equal((10f, 10f, 2f), (flat["power"], flat["hp"], flat["hp-regen"]));
            // hp-regen prints as hp per second to one decimal, so 2.46 gives +2.5/s.
            Assert.Contains("hp +2.5/s\n", new Stats("hp-regen 2.46").ToString());
            Assert.Contains("hp +5%\n", stats.ToString());
            // Setting a stat to 0 drops it, leaving two entries.
            stats["power"] = (Stats.Type.Flat, 0);
            Assert.Equal(2, stats.Count());
            Assert.Empty(new Stats(""));
            // A name without a value is rejected.
            Assert.ThrowsAny<Exception>(() => new Stats("power"));
        }

        [Fact]
        public void FlatStatsAddSubtractScaleAndCeil()
        {
            var a = new FlatStats(new Stats("hp 100, mp 50"));
            var b = new FlatStats(new Stats("hp 20, def 5"));
            // Addition merges by name, so def comes only from b and mp only from a.
            FlatStats sum = a + b;
            Assert.Equal((120f, 50f, 5f), (sum["hp"], sum["mp"], sum["def"]));
            // Subtracting b again leaves def at 0, and the zero is dropped, leaving only hp and
            // mp.
            Assert.Equal(0, (sum - b)["def"]);
            Assert.Equal(2, (sum - b).Count());
            // Scaling by 0 empties the stats, and dividing by 2 halves each value: mp 50 becomes
            // 25.
            Assert.Empty(a * 0);
            Assert.Equal(25, (a / 2)["mp"]);
            // Ceil caps hp 120 at 110 and keeps only stats named in the cap, dropping mp and def.
            sum.Ceil(new FlatStats(new Stats("hp 110")));
            Assert.Equal(new[] { ("hp", 110f) }, sum.ToArray());
            // FlatStats takes flat values only, so a percentage throws.
            Assert.Throws<Exception>(() => new FlatStats(new Stats("hp 5%")));
        }

        [Fact]
        public void DamageFactorsFollowTheElementTableAndTheResistanceFloor()
        {
            // The table is not symmetric: Fire doubles on Earth and halves on Water, but Water on
            // Fire stays 1, as does Neutral on Earth.
            Assert.Equal(2f, DamageManager.GetElementFactor(Element.Fire, Element.Earth));
            Assert.Equal(.5f, DamageManager.GetElementFactor(Element.Fire, Element.Water));
            Assert.Equal(2f, DamageManager.GetElementFactor(Element.Thunder, Element.Water));
            Assert.Equal(1f, DamageManager.GetElementFactor(Element.Neutral, Element.Earth));
            Assert.Equal(1f, DamageManager.GetElementFactor(Element.Water, Element.Fire));
            // Defence 0 leaves damage whole, 90 cuts it to about a third, and 1000 reaches the
            // floor of 0.1.
            Assert.Equal(1f, DamageManager.GetResistanceFactor(0));
            Assert.Equal(1 - 0.66666f, DamageManager.GetResistanceFactor(90), 4);
            Assert.Equal(.1f, DamageManager.GetResistanceFactor(1000));
        }

        [Fact]
        public void UpgradeCostsRiseEveryFiveLevelsAndSaveRoundTrips()
        {
            // A new stat upgrade costs 1. Five hp upgrades raise its cost to 2 and give +25%, so
            // each step adds 5%.
            var upgrade = new Upgrade();
            Assert.Equal(1, upgrade.GetCost("hp"));
            for (var i = 0; i < 5; i++) upgrade.UpgradeStat("hp");
            upgrade.UpgradeStat("power");
            Assert.Equal(2, upgrade.GetCost("hp"));
            Assert.Equal("Health: +25%", upgrade.GetStatString("hp"));
            var loaded = new Upgrade();
            // A fresh Upgrade loads the saved string. The printed lines are sorted before joining,
            // so the check does not depend on their order.
            loaded.Load(upgrade.Save());
            loaded.Load("");
            Assert.Equal("hp +25%, power +5%", string.Join(", ", loaded.GetEquipment().BaseStats.ToString()
                .Split('\n', StringSplitOptions.RemoveEmptyEntries).OrderBy(s => s)));
        }

        /// <summary>
        /// Builds a walker: a Tilemap named Walls with a wall tile at each given cell, and an
        /// Entity that moves against that tilemap.
        /// </summary>
        private static Entity Walker(params (int x, int y)[] walls)
        {
            var tilemap = new GameObject("Walls").AddComponent<Tilemap>();
            foreach (var (x, y) in walls) tilemap.SetTile(new Vector3Int(x, y, 0), new Tile { name = "wall" });
            var entity = new GameObject("Walker").AddComponent<Entity>();
            entity.tilemap = tilemap;
            return entity;
        }

        [Fact]
        public async Task PathfindingGoesRoundAWallAndGivesUpAfter500Nodes()
        {
            // No scene is started here; the objects are built by hand after EngineLoop.Reset.
            EngineLoop.Reset();
            // Walls at cells (2, -1), (2, 0) and (2, 1) block the straight way from cell (0, 0) to
            // cell (4, 0).
            var entity = Walker(Enumerable.Range(-1, 3).Select(y => (2, y)).ToArray());
            var from = new Vector3(0.5f, 0.5f, 0.5f);
            var to = new Vector3(4.5f, 0.5f, 0.5f);
            List<int> path = await Pathfinding.FindPath(from, entity, to, 0.5f);
            Vector3 position = from;
            foreach (int direction in path)
            {
                // Each direction is replayed through Entity.Move: even ones step
                // Pathfinding.Offset, odd ones Offset times Diagonal. A step that leaves the
                // position unchanged would mean the path runs into a wall.
                Vector3 next = entity.Move(position, Pathfinding.DirectionToCoordinates(direction),
                    direction % 2 == 0 ? Pathfinding.Offset : Pathfinding.Offset * Pathfinding.Diagonal);
                Assert.NotEqual(position, next);
                position = next;
            }

            // The replayed path must end within 0.5 isometric distance of the goal.
            Assert.True(Pathfinding.IsometricDistance(position, to) < 0.5f);
            // These eight walls surround cell (4, 0), which holds the goal (4.5, 0.5), so no path
            // exists and FindPath must return an empty list.
            var boxed = Walker(new[] { (3, 0), (5, 0), (4, -1), (4, 1), (3, 1), (5, 1), (3, -1), (5, -1) });
            Assert.Empty(await Pathfinding.FindPath(from, boxed, to, 0.5f));
        }

        [Fact]
        public void PositionsTurnMovesIntoFacingsAndWorldIntoIso()
        {
            // A zero move has no facing and gives -1; otherwise down is 0, up-right 3 and left 6.
            Assert.Equal(-1, Positions.GetDirection(Vector2.zero));
            Assert.Equal(0, Positions.GetDirection(new Vector2(0, -1)));
            Assert.Equal(3, Positions.GetDirection(new Vector2(1, 1)));
            Assert.Equal(6, Positions.GetDirection(new Vector2(-1, 0)));
            // A height z of 2 shifts the iso result for (1, 1) from (-1, 3) to (0, 2).
            Assert.Equal(new Vector2(-1, 3), Positions.WorldToIso(new Vector3(1, 1, 0)));
            Assert.Equal(new Vector2(0, 2), Positions.WorldToIso(new Vector3(1, 1, 2)));
        }

        [Fact]
        public void AnimationMapsEightFacingsOntoFourColumnsAndChecksTheSpriteCount()
        {
            // Two frames are counted and the frame duration comes out as 1/4. Facing 3 at frame 1
            // gives sprite 3, and facing 7 at frame 0 gives sprite 6.
            var animation = new CustomAnimation(4, "sprites/Entities/Mage_idle", 2);
            Assert.Equal(2, animation.NbFrames);
            Assert.Equal("Mage_idle_3", animation.GetSprite(3, 1).name);
            Assert.Equal("Mage_idle_6", animation.GetSprite(7, 0).name);
            Assert.Equal(1f / 4, animation.FrameDuration);
            // A sprite folder that does not fit the column and frame counts throws UnityException,
            // with either 4 or 3 columns.
            Assert.Throws<UnityException>(() => new CustomAnimation(4, "Items", 2));
            Assert.Throws<UnityException>(() => new CustomAnimation(3, "Items", 2));
        }

        [Fact]
        public void RecipesNeedTheirBuildingLevelAndIngredients()
        {
            Game.Start("Housing");
            // The recipe asks for a level 5 Workshop and two of item 214.
            var recipe = new Recipe { ItemId = 5, BuildingType = BuildingType.Workshop, Level = 5, Ingredients = { (214, 2) } };
            Assert.True(recipe.MeetsRequirements(5, BuildingType.Workshop));
            Assert.False(recipe.MeetsRequirements(4, BuildingType.Workshop));
            // A higher level does not make up for the wrong building.
            Assert.False(recipe.MeetsRequirements(10, BuildingType.Workbench));
            Inventory.Loot(214);
            // CanCraft checks the inventory: one 214 is not enough, two are.
            Assert.False(recipe.CanCraft(Inventory));
            Inventory.Loot(214);
            Assert.True(recipe.CanCraft(Inventory));
        }

        [Fact]
        public void EachLevelTakesMoreXpAndGivesASkillPoint()
        {
            Game.Start("Housing");
            // 99 XP stays below level 2; one more gives level 2 with 0 XP and a skill point.
            Inventory.GainXp(99);
            Assert.Equal((1, 99, 0), (Inventory.Level, Inventory.Xp, Inventory.SkillPoints));
            Inventory.GainXp(1);
            Assert.Equal((2, 0, 1), (Inventory.Level, Inventory.Xp, Inventory.SkillPoints));
            // 450 XP at level 2 spends 200 on level 3 and keeps 250, below the cost of level 4.
            Inventory.GainXp(450);
            Assert.Equal((3, 250, 2), (Inventory.Level, Inventory.Xp, Inventory.SkillPoints));
        }

        [Fact]
        public void AMissingSaveLoadsAsDefault()
        {
            // A missing file loads as null, while a saved level of 4 reads back unchanged.
            Assert.Null(Save.LoadData<InventorySave>("none.json"));
            Save.SaveData(new InventorySave { level = 4 }, "save.json");
            Assert.Equal(4, Save.LoadData<InventorySave>("save.json").level);
        }

        [Fact]
        public void AnEffectRenewsInsteadOfStackingAndEnds()
        {
            Game.Start("Multiplayer");
            // A +50% speed effect lifts spd from 4 to 6. Added again 25 steps later, it does not
            // stack to 8.
            Player.AddEffect("spd +50%", 1);
            Run("wait 25");
            Player.AddEffect("spd +50%", 1);
            Assert.Equal(6, Player.CurrentStats["spd"]);
            // Forty steps after the renewal spd is still 6; twenty more and the effect has ended,
            // so spd is back to 4.
            Run("wait 40");
            Assert.Equal(6, Player.CurrentStats["spd"]);
            Run("wait 20");
            Assert.Equal(4, Player.CurrentStats["spd"]);
        }

        [Fact]
        public void LaserTurnsToTheMouseHealsOtherPlayersMoreWithPowerAndIsCutByWalls()
        {
            Game.Start("Multiplayer");
            // A second player is spawned as the one to be healed.
            var friend = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Player")).GetComponent<Player>();
            friend.GetComponent<Unity.Netcode.NetworkObject>().Spawn();
            Run("wait 60");
            Vector3 position = Player.transform.position;
            // The friend goes two units below the player, the boss two above, and a wall tile is
            // set on the terrain at cell (-8, -3, 22).
            Place(friend, position.x, position.y - 2);
            Place(Find<Boss>(), position.x, position.y + 2);
            friend.SetStat("hp", 50);
            GameObject.Find("Terrain").GetComponent<Tilemap>()
                .SetTile(new Vector3Int(-8, -3, 22), new Tile { name = "wall" });
            // Spell 301 goes into slot index 1 and is cast with key 2 toward the friend.
            Inventory.Equip(Object.FindObjectOfType<ItemDatabase>().GetSpell(301), 1);
            Aim(friend.transform.position);
            Run("press 2", "wait 3");
            // Power 11 raises the heal of 5 by 11%; the boss behind the caster is missed.
            Assert.Equal(55.55f, friend.CurrentStats["hp"], 2);
            Assert.Equal(300, Find<Boss>().CurrentStats["hp"]);
            var laser = Object.FindObjectOfType<Laser>().transform;
            Run("wait 5");
            // The laser is built from parts: after 5 more steps part 2 collides, while parts 3 and
            // 7 have their colliders off.
            Assert.True(laser.Find("Part2").GetComponent<BoxCollider2D>().enabled);
            Assert.False(laser.Find("Part3").GetComponent<BoxCollider2D>().enabled);
            Assert.False(laser.Find("Part7").GetComponent<BoxCollider2D>().enabled);
        }

        [Fact]
        public void PiercingSpearHurtsEachEnemyOnce()
        {
            Game.Start("Multiplayer");
            var boss = Find<Boss>();
            Place(Player, 5, 1);
            // Spell 303 goes into slot index 1 and is aimed at the boss from (5, 1).
            Inventory.Equip(Object.FindObjectOfType<ItemDatabase>().GetSpell(303), 1);
            Run("wait 60");
            Aim(boss.transform.position);
            Run("press 2", "wait 60");
            // Tier 3 multiplies the power 11 by e squared.
            float damage = (15 + 15 * 11 * Mathf.Exp(2) / 100) * DamageManager.GetResistanceFactor(20);
            Assert.InRange(300 - boss.CurrentStats["hp"], damage - 1.1f, damage + 0.1f);
        }

        [Fact]
        public void MineArmsThenExplodesUnderAnEnemy()
        {
            Game.Start("Multiplayer");
            var boss = Find<Boss>();
            Place(Player, 5, 1);
            // Spell 305 is laid at (5, 1); the player then leaves and the boss is put on the mine.
            Inventory.Equip(Object.FindObjectOfType<ItemDatabase>().GetSpell(305), 1);
            Run("press 2");
            Place(Player, -7, 1);
            Place(boss, 5, 1);
            // For 45 steps the boss is unhurt. Within 10 more the mine has exploded, is gone, and
            // has cost the boss over 30 hp.
            Run("wait 45");
            Assert.Equal(300, boss.CurrentStats["hp"]);
            Run("wait 10");
            Assert.Null(Find<Mine>());
            Assert.True(boss.CurrentStats["hp"] < 270);
        }

        [Fact]
        public void ASlipInACommandPrintsALineAndTheNextRuns()
        {
            Game.Start("Housing");
            // Each slip returns one line: an unknown path, an unknown key, an unknown command.
            Assert.Equal("No object at Nowhere/3", Game.Run("click Nowhere/3"));
            Assert.Equal("No key Q2", Game.Run("press Q2"));
            Assert.StartsWith("unknown command", Game.Run("jump"));
            // The next command still runs, and its line starts with the scene state.
            Assert.StartsWith("scene=Housing", Game.Run("press D"));
        }

        [Fact]
        public void BossProjectileStopsAtAWall()
        {
            Game.Start("Multiplayer");
            // A boss projectile is spawned at the origin with a velocity of (5, 0), moving right.
            var shot = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Boss/BossProjectile"),
                new Vector3(0, 0, 22.25f), Quaternion.identity);
            shot.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
            shot.GetComponent<Unity.Netcode.NetworkObject>().Spawn();
            Run("wait 25");
            // After 25 steps it must have been destroyed.
            Assert.False(shot);
        }
    }
}
