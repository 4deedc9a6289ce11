using System.Collections.Generic;
using Entities;
using Fighting;
using Items;
using Movement;
using Multiplayer;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The prefabs the scripts load or the scenes name, as the project's prefab files would hold them.
    /// </summary>
    internal static class Prefabs
    {
        public static GameObject LabChoice, LabIngredient, WorkshopChoice, WorkshopIngredient, BossProjectile, FrontAttack;

        public static void Register()
        {
            EngineLoop.Prefab("Prefabs/Player", player => Player(player, false));
            EngineLoop.Prefab("Prefabs/Forge", forge =>
            {
                forge.AddComponent<NetworkObject>();
                forge.AddComponent<MultiBuilding>();
            });
            Labels();
            Spells();
            BossAttacks();
            Crafting();
        }

        /// <summary>
        /// The player: in Housing a scene object moving solo, in the multiplayer scene the network's
        /// player prefab.
        /// </summary>
        public static void Player(GameObject player, bool solo)
        {
            player.tag = "Player";
            player.AddComponent<NetworkObject>();
            player.AddComponent<SpriteRenderer>();
            player.AddComponent<CustomAnimator>();
            player.AddComponent<Player>();
            Add<Move>(player, ("isSolo", solo));
            Box(player, 0.8f, 0.8f, false);
            Box(Obj("playerFeet", player.transform), 0.5f, 0.3f, false);
        }

        private static void Labels()
        {
            EngineLoop.Prefab("Prefabs/UI/EntityInfo", label =>
            {
                label.AddComponent<UI.Fighting.EntityInfo>();
                Text("Name", label.transform);
                Image("Background", Slider("Health bar", label.transform).transform);
            });
            EngineLoop.Prefab("Prefabs/UI/MapDot", dot => dot.AddComponent<Image>());
        }

        private static GameObject Spell(string name, System.Action<GameObject> build, bool moving = false)
        {
            return EngineLoop.Prefab("Prefabs/Spells/" + name, spell =>
            {
                spell.AddComponent<NetworkObject>();
                if (moving)
                {
                    spell.AddComponent<Rigidbody2D>();
                    Box(spell, 0.5f, 0.5f, true);
                }

                build(spell);
            });
        }

        private static void Spells()
        {
            GameObject explosion = Spell("FireballHit", hit =>
            {
                hit.transform.localScale = new Vector3(2, 2, 1);
                Add<Fighting.Zone>(hit, ("baseAttackDamage", 20), ("duration", 0.5f), ("attackSpeed", 1f),
                    ("effectList", ""));
            });
            Spell("Fireball", spell => Add<Projectile>(spell, ("speed", 10f), ("range", 8f), ("hitEffect", explosion)), true);
            Spell("RockSpear", spell => Add<ProjectileAoe>(spell, ("speed", 8f), ("range", 10f), ("baseAttackDamage", 15f)), true);
            Spell("HealingRain", zone =>
            {
                zone.transform.localScale = new Vector3(4, 4, 1);
                Add<Fighting.Zone>(zone, ("baseAttackDamage", 5), ("baseHealAmount", 10), ("duration", 3f),
                    ("attackSpeed", 1f), ("canHeal", true), ("effectList", "spd -50%"), ("effectDuration", 2));
            });
            Spell("Haste", effect => Add<Effect>(effect, ("effects", "spd +50%"), ("duration", 3)));
            Spell("FireMine", mine => Add<Mine>(mine, ("hitEffect", explosion), ("activationTime", 1)));
            Spell("ThunderBeam", laser =>
            {
                laser.AddComponent<CompositeCollider2D>().isTrigger = true;
                Add<Laser>(laser, ("baseAttackDamage", 5), ("baseHealAmount", 5), ("duration", 1f),
                    ("attackSpeed", 0.25f), ("canHeal", true), ("effectList", "spd -20%"));
                GameObject previous = null;
                // The beam's parts go up from the caster, one unit each.
                for (var i = 0; i < 8; i++)
                {
                    var part = Obj("Part" + i, laser.transform, 0, i + 1);
                    part.AddComponent<SpriteRenderer>();
                    Box(part, 0.5f, 1f, true);
                    Add<LaserPart>(part, ("previousPart", previous));
                    previous = part;
                }
            });
        }

        private static void BossAttacks()
        {
            BossProjectile = EngineLoop.Prefab("Prefabs/Boss/BossProjectile", shot =>
            {
                shot.AddComponent<NetworkObject>();
                shot.AddComponent<Rigidbody2D>();
                Box(shot, 0.5f, 0.5f, true);
                Add<MonsterProjectile>(shot, ("range", 10f), ("rotating", true), ("rotationSpeed", 90f));
            });
            FrontAttack = EngineLoop.Prefab("Prefabs/Boss/FrontAttack", attack =>
            {
                attack.AddComponent<NetworkObject>();
                Obj("Targetzone", attack.transform).AddComponent<Animator>();
                var zone = Obj("AttackZone", attack.transform);
                Box(zone, 6, 6, true);
                Add<DamageZone>(zone, ("attackDamage", 30));
                Add<BossAttack>(attack, ("delay", 0.5f), ("destroyDelay", 1.5f), ("attackZone", zone));
            });
        }

        private static void Crafting()
        {
            EngineLoop.Prefab("Prefabs/UI/WorkbenchItem", item =>
            {
                Image("Select", item.transform);
                Image("ItemImage", item.transform);
                Text("ItemName", item.transform);
                item.AddComponent<WBItem>();
            });
            EngineLoop.Prefab("Prefabs/UI/WorkbenchIngredient", item =>
            {
                Image("ItemImage", item.transform);
                Text("ItemName", item.transform);
                Text("ItemAmount", item.transform);
                item.AddComponent<WBIngredient>();
            });
            LabChoice = EngineLoop.Prefab("Prefabs/UI/LabChoice", choice => Choice<LabItem>(choice));
            WorkshopChoice = EngineLoop.Prefab("Prefabs/UI/WorkshopChoice", choice => Choice<WSItem>(choice));
            LabIngredient = EngineLoop.Prefab("Prefabs/UI/LabIngredient", item => Ingredient<LabIngredient>(item));
            WorkshopIngredient = EngineLoop.Prefab("Prefabs/UI/WorkshopIngredient", item => Ingredient<WSIngredient>(item));
        }

        private static void Choice<T>(GameObject choice) where T : Component
        {
            choice.AddComponent<Button>();
            var panel = Obj("Panel", choice.transform);
            Text("Name", panel.transform);
            Image("Image", panel.transform);
            choice.AddComponent<T>();
        }

        private static void Ingredient<T>(GameObject item) where T : Component
        {
            Image("Image", item.transform);
            Text("ItemName", item.transform);
            Text("Quantity", item.transform);
            item.AddComponent<T>();
        }
    }
}
