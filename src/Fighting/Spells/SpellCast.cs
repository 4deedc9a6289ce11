using System;
using Entities;
using Items;
using UnityEngine;

namespace Fighting.Spells
{
    /// <summary>
    /// This class if used to deal with a spell that has just been cast by a player / monster
    /// </summary>
    public static class SpellCast
    {
        /// <summary>
        /// This method apply rotation / force to cast objects
        /// </summary>
        /// <param name="castedSpell">GameObject of the spell cast</param>
        /// <param name="spellType">Type of the spell to know how to apply modification</param>
        /// <param name="from">Point of where the spell has been cast</param>
        /// <param name="to">Destination of the spell</param>
        /// <param name="player">Player who cast it</param>
        /// <exception cref="Exception">The spell type isn't handled</exception>
        public static void ApplyToPrefab(GameObject castedSpell, SpellType spellType, Vector3 from,
            Vector3 to, Player player)
        {
            Rigidbody2D rb = castedSpell.GetComponent<Rigidbody2D>();
            // Z is zeroed before normalizing so speed applies in the 2D plane only; when from and
            // to match in x and y the direction stays zero and no force is applied.
            Vector3 direction = (to - from);
            direction.z = 0;
            direction.Normalize();

            switch (spellType)
            {
                case SpellType.Projectile:
                    // Points the sprite along the travel direction, with the angle in degrees
                    // measured from the x axis.
                    castedSpell.transform.rotation =
                        Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * 180 / Mathf.PI);
                    rb.AddForce(direction * castedSpell.GetComponent<Projectile>().speed, ForceMode2D.Impulse);
                    break;
                case SpellType.TranslationProjectile:
                    rb.AddForce(direction * castedSpell.GetComponent<ProjectileAoe>().speed, ForceMode2D.Impulse);
                    break;
                case SpellType.Laser:
                // These types get no rotation or impulse here.
                case SpellType.Zone:
                case SpellType.Effect:
                case SpellType.Mine:
                    break;
                default:
                    throw new Exception("Unknown spell type");
            }
        }
    }
}
