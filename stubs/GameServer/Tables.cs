// Stand-in for the game server: reads the game's own tables (Assets/Resources/TBL), so prices and rewards match the screens.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    /// <summary>Tab-separated tables, the first line naming the columns; each row maps a column to its cell.</summary>
    public class Tables
    {
        readonly string m_folder;
        readonly Dictionary<string, List<Dictionary<string, string>>> m_loaded = new Dictionary<string, List<Dictionary<string, string>>>();

        public Tables(string folder) { m_folder = folder; }

        public List<Dictionary<string, string>> Rows(string table)
        {
            List<Dictionary<string, string>> rows;
            if (m_loaded.TryGetValue(table, out rows)) return rows;
            string[][] lines = File.ReadAllLines(Path.Combine(m_folder, table + ".txt"))
                .Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToArray();
            rows = lines.Skip(1).Select(cells => lines[0].Select((col, i) => new { col = col.Trim(), i })
                .ToDictionary(c => c.col, c => c.i < cells.Length ? cells[c.i].Trim() : "")).ToList();
            return m_loaded[table] = rows;
        }

        /// <summary>The row whose id column is the id, or null.</summary>
        public Dictionary<string, string> Row(string table, int id) { return Rows(table).FirstOrDefault(r => Int(r, "id") == id); }

        public static int Int(Dictionary<string, string> row, string column) { int n; return int.TryParse(row[column], out n) ? n : 0; }
    }
}
