/*
 * Holds a sparse set of named flat stat values. Any stat not stored reads as 0, and writing 0
 * removes the entry, so only nonzero values are kept. The arithmetic operators work on a copy of
 * the left operand and go through the indexer, so their results stay sparse in the same way.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fighting
{
    public class FlatStats : IEnumerable<(string, float)>
    {
        private readonly ConcurrentDictionary<string, float> _stats;


        public FlatStats()
        {
            _stats = new ConcurrentDictionary<string, float>();
        }

        public FlatStats(FlatStats stats)
        {
            _stats = new ConcurrentDictionary<string, float>(stats._stats);
        }

        /// <summary>
        /// Throws on the first entry that isn't flat, even if earlier entries were already copied;
        /// the partly built object is never returned.
        /// </summary>
        public FlatStats(Stats stats)
        {
            _stats = new ConcurrentDictionary<string, float>();
            foreach (var (stat, statType, value) in stats)
            {
                if (statType != Stats.Type.Flat) throw new Exception("FlatStats only works with flat stats");
                _stats[stat] = value;
            }
        }

        public float this[string stat]
        {
            get
            {
                if (!_stats.ContainsKey(stat)) return 0;
                return _stats[stat];
            }
            set
            {
                // Because zeros are never stored, enumeration lists only nonzero stats, and a stat
                // that arithmetic brings to exactly 0 disappears.
                if (value == 0)
                {
                    _stats.TryRemove(stat, out float _);
                    return;
                }

                _stats[stat] = value;
            }
        }

        /// <summary>
        /// Keys found only in b start from 0 in the copy: {hp:10} + {hp:-10, spd:2} gives {spd:2},
        /// with hp removed.
        /// </summary>
        public static FlatStats operator +(FlatStats a, FlatStats b)
        {
            FlatStats result = new(a);
            foreach (var (stat, value) in b)
            {
                result[stat] += value;
            }

            return result;
        }

        public static FlatStats operator -(FlatStats a, FlatStats b)
        {
            FlatStats result = new(a);
            foreach (var (stat, value) in b)
            {
                result[stat] -= value;
            }

            return result;
        }

        /// <summary>
        /// The copy is changed while it is being enumerated, which ConcurrentDictionary tolerates;
        /// multiplying by 0 empties the result.
        /// </summary>
        public static FlatStats operator *(FlatStats a, float b)
        {
            FlatStats result = new(a);
            foreach (var (stat, _) in result)
            {
                result[stat] *= b;
            }

            return result;
        }

        public static FlatStats operator /(FlatStats a, float b)
        {
            FlatStats result = new(a);
            foreach (var (stat, _) in result)
            {
                result[stat] /= b;
            }

            return result;
        }

        /// <summary>
        /// Missing ceiling entries read as 0, so a positive stat absent from the ceiling is capped
        /// at 0 and removed: {hp:120, mp:5} capped by {hp:100} becomes {hp:100}.
        /// </summary>
        public void Ceil(FlatStats ceiling)
        {
            foreach (var (stat, value) in this)
            {
                this[stat] = Math.Min(value, ceiling[stat]);
            }
        }

        public IEnumerator<(string, float)> GetEnumerator()
        {
            return _stats.Select(stat => (stat.Key, stat.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        public override string ToString()
        {
            // Each entry is appended as ", key : value", so the text starts with a comma
            // separator.
            return _stats.Keys.Aggregate("", (str, key) => $"{str}, {key} : {_stats[key]}");
        }
    }
}
