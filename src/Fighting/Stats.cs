/*
 * Holds named stat modifiers, each a flat amount or a percentage, in a concurrent dictionary keyed
 * by stat name. Modifiers can be built from tuples or parsed from text such as "power 10, hp 5%".
 * They can be enumerated as triples, turned into absolute values against a reference FlatStats, or
 * printed one per line. Reading an absent stat gives a flat zero, and writing zero through the
 * indexer removes the entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using static Fighting.Stats.Type;

namespace Fighting
{
    public class Stats : IEnumerable<(string, Stats.Type, float)>
    {
        public enum Type
        {
            Percent,
            Flat,
        }

        private readonly ConcurrentDictionary<string, (Type type, float val)> _stats;

        public (Type type, float val) this[string stat]
        {
            get
            {
                if (!_stats.ContainsKey(stat))
                    return (Flat, 0f);
                return _stats[stat];
            }
            set
            {
                if (value.val == 0f)
                {
                    _stats.TryRemove(stat, out var _);
                    return;
                }
                _stats[stat] = value;
            }
        }

        public Stats()
        {
            _stats = new ConcurrentDictionary<string, (Type, float)>();
        }

        /// <summary>
        /// Unlike the indexer, these constructors store zero values as well.
        /// </summary>
        public Stats(params (string stat, Type type, float val)[] stats)
        {
            _stats = new ConcurrentDictionary<string, (Type, float)>();
            foreach ((string stat, Type type, float val) in stats)
            {
                _stats[stat] = (type, val);
            }
        }

        public Stats(string stats)
        {
            _stats = new ConcurrentDictionary<string, (Type, float)>();
            if (stats == "")
                return;
            // Entries are split on a comma followed by one space. Each entry is a name, one space,
            // and a number that may end in % to mark a percentage, so "hp 5%" becomes (Percent,
            // 5). An entry with no space throws, and float.Parse follows the current culture.
            foreach (string pair in stats.Split(", "))
            {
                string[] keyValuePair = pair.Split(' ');
                (string name, string val) = (keyValuePair[0], keyValuePair[1]);
                Type type = Flat;
                if (val[^1] == '%')
                {
                    val = val[..^1];
                    type = Percent;
                }
                float value = float.Parse(val);
                _stats[name] = (type, value);
            }
        }

        public IEnumerator<(string, Type, float)> GetEnumerator()
        {
            return _stats
                .Select(stat => (stat.Key, stat.Value.type, stat.Value.val))
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public FlatStats Flatten(FlatStats reference)
        {
            var ret = new FlatStats();
            foreach ((string stat, Type type, float val) in this)
            {
                // A percent entry becomes that share of the reference value, so 20 at a reference
                // power of 50 adds 10; a flat entry is added as it is.
                if (type == Percent)
                    ret[stat] += reference[stat] * val / 100;
                else
                    ret[stat] += val;
            }
            return ret;
        }

        private static string Round(float val)
        {
            // Rounds to one decimal and puts + before positive values, so 2.46 gives "+2.5".
            // Negative values keep their own minus sign.
            return $"{(val > 0 ? "+" : "")}{Math.Round(val * 10) / 10}";
        }

        public override string ToString()
        {
            string str = "";
            foreach ((string stat, Type type, float val) in this)
            {
                if (stat.EndsWith("-regen"))
                {
                    // A stat ending in -regen loses that six-character suffix and gets a
                    // per-second unit, so hp-regen 2 prints as "hp +2/s".
                    str += $"{stat[..^6]} {Round(val)}{(type == Percent ? "%" : "")}/s";
                }
                else
                {
                    str += $"{stat} {Round(val)}{(type == Percent ? "%" : "")}";
                }
                str += "\n";
            }
            return str;
        }
    }
}
