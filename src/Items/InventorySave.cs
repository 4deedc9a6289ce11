/*
 * Serializable save record with defaults for a new game: inventory, equipment, skills and spell
 * slots stored as JSON text, and experience, level and skill points as plain fields.
 */
using System;

namespace Items
{
    [Serializable]
    public class InventorySave
    {
        public string items = "[{\"Item1\":300,\"Item2\":1,\"Item3\":false}]";
        public string equipment = "[{\"Item1\":4,\"Item2\":58296,\"Item3\":false},{\"Item1\":0,\"Item2\":17123,\"Item3\":false},{\"Item1\":-1,\"Item2\":0,\"Item3\":false}]";
        public int xp;
        public int level = 1;
        public int skillPoints;
        public string skills = "";
        public string spellIds = "[300,-1,-1,-1,-1]";
    }
}
