/*
 * Parses a table's whole text into rows once, then serves cells by column name from a current-row
 * cursor. Call LoadFromFile first, then GotoLineByIndex with an index below GetLineCount before
 * any Get…ByName call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reader of one table: Resources text, UTF-8, tab-separated, the first line names the columns,
/// blank lines are skipped. A missing column or cell reads as 0 or "".
/// </summary>
public class CTBLLoader
{
    protected Dictionary<string, int> m_dicColumn = new Dictionary<string, int>();
    protected List<string[]> m_listLines = new List<string[]>();
    protected string[] m_arrCurLine;

    public void LoadFromFile(string szPath)
    {
        TextAsset txt = Resources.Load(szPath) as TextAsset;
        if (txt == null)
        {
            Debug.LogError("Table not found: " + szPath);
            return;
        }

        // Header names are trimmed, but data cells keep their whitespace. The number parsers
        // accept it around a value; GetStringByName returns it as is.
        string[] lines = txt.text.Split('\n');
        foreach (string line in lines)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            string[] cells = line.Split('\t');
            // The first non-blank line becomes the header. A repeated column name maps to its last
            // index.
            if (m_dicColumn.Count == 0)
            {
                for (int i = 0; i < cells.Length; ++i)
                {
                    m_dicColumn[cells[i].Trim()] = i;
                }
            }
            else
            {
                m_listLines.Add(cells);
            }
        }
    }

    public int GetLineCount()
    {
        return m_listLines.Count;
    }

    public void GotoLineByIndex(int nIdx)
    {
        // The index is not checked; outside 0..GetLineCount()-1 the list indexer throws
        // ArgumentOutOfRangeException.
        m_arrCurLine = m_listLines[nIdx];
    }

    public string GetStringByName(string szName)
    {
        int nCol;
        // Also covers short rows: a row with fewer cells than the column index reads as "".
        if (!m_dicColumn.TryGetValue(szName, out nCol) || nCol >= m_arrCurLine.Length)
        {
            return string.Empty;
        }
        return m_arrCurLine[nCol];
    }

    public int GetIntByName(string szName)
    {
        int nRet;
        // A failed parse leaves 0, so "abc" and "3.5" both read as 0 here.
        int.TryParse(GetStringByName(szName), NumberStyles.Integer, CultureInfo.InvariantCulture, out nRet);
        return nRet;
    }

    public float GetFloatByName(string szName)
    {
        float fRet;
        // Invariant culture, so "1.5" reads as 1.5 whatever the device locale.
        float.TryParse(GetStringByName(szName), NumberStyles.Float, CultureInfo.InvariantCulture, out fRet);
        return fRet;
    }
}
