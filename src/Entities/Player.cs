using System.Collections.Generic;
using System.Linq;
using Fighting;
using Fighting.Spells;
using Items;
using Minimap;
using Movement;
using Unity.Netcode;
using UI;
using UnityEngine;
using Zone = Minimap.Zone;

namespace Entities
{
    public partial class Player : Entity
    {
        /// <summary>
        /// This property informs the movement script to move "precisely" to the selected destination, this is used with pathfinding.
        /// </summary>
        protected override bool IsPrecise => true;
        // the custom animator script

        protected CustomAnimator _animator;

        // the player's equipment stats
        private FlatStats _equipmentStats = new FlatStats();
        // the default stats for a new character
        private readonly FlatStats _defaultStats = new FlatStats(new Stats(DefaultStats));
        // an inventory script to manage equipment and items
        private Inventory _inventory;
        // the current zone the player is in
        private Zone _zone;
        // the stats description of a new character
        private const string DefaultStats = "hp +100, mp +100, hp-regen +2, mp-regen +2, power +10, def +10, spd +4";
        /// <summary>
        /// Written only by the server at spawn; every peer reads it as an index into
        /// Multiplayer.Shared.Names to name this player.
        /// </summary>
        private readonly NetworkVariable<int> _multiPlayerNumber = new NetworkVariable<int>();
        private readonly Dictionary<string, GameObject> _spellPrefabs = new Dictionary<string, GameObject>();
        // a boolean that notes if the player is connected
        private bool _isConnected;
        // a boolean that notes if the player just entered the final boss zone or not
        private bool _finalBossFighting;

        public const float Height = 3.25f;

        /// <summary>
        /// Start is called before the first frame update.
        /// Here, the default stats are loaded and, for the local player, the inventory is linked.
        /// </summary>
        private void Start()
        {
            // Reset here because DieClientRpc and OnTriggerEnter2D read this flag.
            _finalBossFighting = false;
            BaseStats = new FlatStats(_defaultStats);
            // CurrentStats starts equal to BaseStats, so a new player begins at full health and
            // mana.
            CurrentStats = new FlatStats(BaseStats);
            // In multiplayer only the local instance gets an inventory; on remote instances
            // _inventory stays null. In solo mode every instance loads it.
            if (!IsLocalPlayer && !Tools.IsSolo)
            {
                return; //do not load equipments (or stats) for remote player.
            }
            _inventory = FindObjectOfType<Inventory>();
            _inventory.player = this;
            _inventory.OnEquipmentUpdate += UpdateEquipmentStats;
            // Called once after subscribing so equipment already in the inventory is counted
            // before the first change event.
            UpdateEquipmentStats();
        }
        
        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// Here, the straightforward job to do is to load the player animations.
        /// </summary>
        protected override void Awake()
        {
            _animator = GetComponent<CustomAnimator>();
            // These names must match the ones CastSpell plays.
            _animator.LoadAnimation("Attack1", "sprites/Entities/Mage_attack1", 8, 2f);
            _animator.LoadAnimation("Attack2", "sprites/Entities/Mage_attack2", 8, 2f);

            base.Awake();
        }

        /// <summary>
        /// This method is called at the very beginning of the player spawn
        /// It deals with several things :
        /// - set the player's name from its multiplayer index
        /// - link the interface and the first zone to the local player.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            // Lets UpdateEquipmentStats send its ServerRpc only once the object is spawned.
            _isConnected = true;
            
            // Subscribed before the server writes the value, so the server's own write also goes
            // through SetName.
            _multiPlayerNumber.OnValueChanged += SetName;

            if (IsServer)
            {
                _multiPlayerNumber.Value = Multiplayer.Shared.GetPlayerIndex;
            }

            if (IsLocalPlayer)
            {
                FindObjectOfType<SpellBar>().player = this; // link the player on the spell bar
                FindObjectOfType<StatBars>().SetPlayer(this); // link the player on the status bar
                // Zone "1" is the starting zone. _zone must be set before a death, because
                // DieClientRpc teleports to its respawn point.
                _zone = GameObject.Find("Zones").transform.Find("1").GetComponent<Zone>();
                _zone.SetAsCurrentZone();
                Tools.SetLoadingScreen(false); // loading screen removal upon player dropping
                Tools.DisplayMessage("Press 'Esc' to reveal the multiplayer code", 5.0f);
            }
            
            if (IsClient)
            {
                // Starts at once and repeats every second on every client, the host included.
                InvokeRepeating(nameof(RegenMana), 0.0f, 1.0f);
            }
            
            base.OnNetworkSpawn();
            // Applies the value already present at spawn. SetName ignores its second argument, so
            // the 0 has no effect.
            SetName(_multiPlayerNumber.Value, 0);
        }

        private void SetName(int index, int oldIndex)
        {
            if (EntityInfo)
            {
                // Removes the previous label so repeated calls do not stack them.
                EntityInfo.Destroy();
            }
            entityName = Multiplayer.Shared.Names[index];
            SetEntityInfo(true, IsLocalPlayer);
        }
        
        /// <summary>
        /// Client RPC to teleport the player to a new position (client-side)
        /// </summary>
        /// <param name="position">The new position</param>
        [ClientRpc]
        public void TeleportClientRpc(Vector3 position) // load player
        {
            if (IsLocalPlayer)
            {
                transform.position = position;
                // network transform not updated as it should...
            }
        }
        
        /// <summary>
        /// Updates player stats when new equipment is put in place or removed (client-side)
        /// </summary>
        private void UpdateEquipmentStats()
        {
            // Invariant: _equipmentStats always holds exactly what is added to both BaseStats and
            // CurrentStats. Removing the old total first keeps equipment from being counted twice.
            CurrentStats -= _equipmentStats;
            BaseStats -= _equipmentStats;
            // this line is to remove the old equipment stats from the Current stats
            
            _equipmentStats = new FlatStats();

            foreach (Equipment eq in _inventory.GetEquipments())
            {
                if (eq != null)
                {
                    // BaseStats is passed with the old equipment already taken out.
                    FlatStats stats = eq.BaseStats.Flatten(BaseStats);
                    _equipmentStats += stats;
                }
            }

            CurrentStats += _equipmentStats;
            BaseStats += _equipmentStats;
            // this line is to add the new equipment stats to the Current stats

            StatChange(); // manual stat change notification, to refresh the UI bars.

            // The host is already the server. Clients send only the hp and hp-regen totals.
            if (_isConnected && !NetworkManager.Singleton.IsHost)
            {
                ChangeHealthServerRpc(_equipmentStats["hp"], _equipmentStats["hp-regen"]);
            }
        }
        
        
        /// <summary>
        /// Server RPC to set the current health (HP) and health regeneration (HP-Regen) according to the delta parameters
        /// It is used to set the base stats according to the player's equipment (client-invoked)
        /// </summary>
        /// <param name="hpDelta">difference in health points</param>
        /// <param name="hpRegenDelta">difference in health points regeneration</param>
        [ServerRpc]
        private void ChangeHealthServerRpc(float hpDelta, float hpRegenDelta)
        {
            // Rebuilt from the defaults, not from this instance's BaseStats. The server's copy of
            // a remote player never loads equipment.
            float newHP = _defaultStats["hp"] + hpDelta;
            float newHPRegen = _defaultStats["hp-regen"] + hpRegenDelta;
            // The amount of missing HP is kept. For example, base 100 and current 70 give 30; with
            // +50 equipment HP the base becomes 150 and the current 120.
            float oldDelta = BaseStats["hp"] - CurrentStats["hp"];
            // we want to keep the percentage of life from before the update
            // (otherwise, when we add new equipments to the player, the health bar might be at 0% or more than 100% while the hero is still alive)

            BaseStats["hp"] = newHP;
            BaseStats["hp-regen"] = newHPRegen;
            CurrentStats["hp"] = newHP - oldDelta;
            CurrentStats["hp-regen"] = newHPRegen;
            StatChange();
        }

        /// <summary>
        /// This method is called automatically every second on clients to regenerate the player's mana points.
        /// </summary>
        private void RegenMana()
        {
            // With mp 95, mp-regen 2 and max 100, one tick gives 97. Values above BaseStats["mp"]
            // are cut back to it.
            CurrentStats["mp"] += CurrentStats["mp-regen"];
            // the mana is added each second depending on the mana regeneration stat of the player
            if (CurrentStats["mp"] > BaseStats["mp"])
            {
                CurrentStats["mp"] = BaseStats["mp"];
                // if the current mp overpass the "max" mp, it is scale down to this "max" mp.
            }
            StatChange(); // update of the health and mana bars
        }

        /// <summary>
        /// Sets the local player's stat at a given path with a given value.
        /// </summary>
        /// <param name="stat"></param>
        /// <param name="val"></param>
        public void SetStat(string stat, float val)
        {
            // Only CurrentStats changes; BaseStats and the maximums stay as they are.
            CurrentStats[stat] = val;
            StatChange(); // update of the health and mana bars
        }

         /// <summary>
        /// Client RPC to teleport the owning player to the zone's respawn point and recompute its stats
        /// </summary>
        [ClientRpc]
        private void DieClientRpc()
        {
            // _zone is only assigned on the local player, so other instances must not read it.
            if (!IsOwner)
            {
                return;
            }
            transform.position = _zone.respawnPoint; // teleports the player to the zone's checkpoint

            CurrentStats = new FlatStats(BaseStats);
            // CurrentStats now equals BaseStats with equipment included. Taking the old equipment
            // out and putting it back leaves full stats, and a client also sends its HP to the
            // server.
            UpdateEquipmentStats();
            // recompute the current stats of the player

            if (_finalBossFighting)
            {
                // Restores the zone display and the sky left behind by the boss fight.
                _zone.SetAsCurrentZone(); // if the boss was killed when player died, resetAsCurrentZone is called here
                GameObject.Find("SkyBackground").GetComponent<Background>().SetBaseBackground();
                _finalBossFighting = false;
            }
        }

        /// <summary>
        /// Server RPC corresponding to DieClientRpc()
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void DieServerRpc()
        {
            // Fans out to all clients; only the owner acts on it.
            DieClientRpc();
        }

        public override void Die()
        {
            // Restored locally at once, before the RPC round trip moves the owner.
            CurrentStats = new FlatStats(BaseStats);
            StatChange();
            // RequireOwnership is false, so a peer that is not the owner can still make this
            // player respawn.
            DieServerRpc();
        }

        /// <summary>
        /// Client RPC to loot item in the inventory of the corresponding player (client-side)
        /// </summary>
        /// <param name="itemId">the Id of the item to loot</param>
        /// <param name="amount">the quantity of the item to loot</param>
        [ClientRpc]
        public void LootItemsClientRpc(int itemId, int amount)
        {
            if (IsLocalPlayer)
            {
                // Only the local instance has an inventory; on others _inventory is null.
                _inventory.Loot(itemId, amount);
            }
        }
        
        /// <summary>
        /// Client RPC to gain experience points from the inventory of the corresponding player (client-side)
        /// </summary>
        /// <param name="amount">the quantity of xps that the client will gain</param>
        [ClientRpc]
        public void GainXpClientRpc(int amount)
        {
            if (IsLocalPlayer)
            {
                // Same restriction as LootItemsClientRpc: the inventory exists only locally.
                _inventory.GainXp(amount);
            }
        }

        /// <summary>
        /// This method enables multiple interactions of the player with the game on trigger detection.
        /// </summary>
        /// <param name="other"></param>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!IsLocalPlayer) // only if it is the local player colliding
                return;
            // Matched by exact object name, before the "Zone" tag check.
            if (other.name == "Final Boss zone") // if the detection is the final boss zone
            {
                _finalBossFighting = true; // set the boss fight notification
                FinalBossZone finalZone = other.gameObject.GetComponent<FinalBossZone>(); // recover the zone class
                if (!finalZone) return; // avoid null reference
                finalZone.FinalBossTrack(); // change of the boss background here
                GameObject.Find("SkyBackground").GetComponent<Background>().SetBossBackground();
            }
            else if (other.gameObject.CompareTag("Zone")) // if the detection is a zone that is not the final boss one
            {
                Zone zone = other.gameObject.GetComponent<Zone>(); // recover the zone class
                // Zones are compared by name, so two zones that share a name count as the same
                // zone.
                if (zone == null ||(_zone != null && _zone.name == zone.name)) // avoid trigger twice the same zone by mistake
                    return;
                _zone = zone; // sets the current zone
                zone.SetAsCurrentZone(); // trigger zone pop up, mini map change...
            }
        }
        
        /// <summary>
        /// Invokes a new spell into the game world.
        /// </summary>
        /// <param name="spellPath">The name of the spell</param>
        /// <param name="spellType">The type of the spell</param>
        /// <param name="tier">The tier of the spell (only used for computing power)</param>
        /// <param name="spellElement">The element of the spell</param>
        public void CastSpell(string spellPath, SpellType spellType, int tier, Element spellElement)
        {
            // This is the cursor's world position, not a normalised direction.
            Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition); // store the direction in the direction vector
            // Keeps the point on the 2D plane.
            direction.z = 0; // keep constant z
            ulong clientId = NetworkManager.Singleton.LocalClientId;
            // Every SpellType value is covered: these four use Attack1, and the two projectile
            // types use Attack2.
            if (spellType == SpellType.Effect || spellType == SpellType.Laser || spellType == SpellType.Mine || spellType == SpellType.Zone) 
            {
                _animator.PlayAnimationOnce("Attack1"); // trigger attack animation
            }
            if (spellType == SpellType.Projectile || spellType == SpellType.TranslationProjectile) 
            {
                _animator.PlayAnimationOnce("Attack2"); // trigger attack animation
            }
            // Power grows as e^(tier-1). With power 10, tier 1 gives 10, tier 2 about 27.2, and
            // tier 3 about 73.9.
            CastSpellServerRpc(clientId, CurrentStats["power"] * Mathf.Exp(tier - 1), spellElement, spellPath, spellType, direction);
        }
    }
}
