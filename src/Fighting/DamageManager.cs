/*
 * Damage multipliers with no state: one comes from an attacker and defender element pair, the
 * other from a resistance value and never drops below 0.1.
 */
using UnityEngine;

namespace Fighting {
    public static class DamageManager {
        /// <summary>
        /// Only the listed pairs differ from 1, and Neutral or any unlisted pair gives 1. Pairs are
        /// not mirrored: Fire on Earth and Earth on Fire both give 2.
        /// </summary>
        public static float GetElementFactor(Element attacker, Element defender) {
            return attacker switch {
                Element.Fire => defender switch {
                    Element.Water => .5f,
                    Element.Earth => 2f,
                    _ => 1f
                },
                Element.Water => defender switch {
                    Element.Earth => .5f,
                    Element.Thunder => 2f,
                    _ => 1f
                },
                Element.Earth => defender switch {
                    Element.Fire => 2f,
                    Element.Thunder => .5f,
                    _ => 1f
                },
                Element.Thunder => defender switch {
                    Element.Fire => .5f,
                    Element.Water => 2f,
                    _ => 1f
                },
                _ => 1f
            };
        }

        /// <summary>
        /// Falls off logarithmically. Resistance 0 gives log10(1) = 0, so 1. Resistance 90 gives
        /// log10(10) = 1, so 0.33334. Resistance 990 would give a negative value, which Max raises
        /// to 0.1.
        /// </summary>
        public static float GetResistanceFactor(float resistance) {
            return Mathf.Max(1 - 0.66666f * (float) System.Math.Log10(1 + resistance/10), .1f);
        }
    }
}
