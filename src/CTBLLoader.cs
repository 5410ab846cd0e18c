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
        m_dicColumn.Clear();
        m_listLines.Clear();
        m_arrCurLine = null;

        TextAsset txt = Resources.Load(szPath) as TextAsset;
        if (txt == null)
        {
            Debug.LogError("Table not found: " + szPath);
            return;
        }

        string[] lines = txt.text.TrimStart('\uFEFF').Replace("\r", string.Empty).Split('\n');
        foreach (string line in lines)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            string[] cells = line.Split('\t');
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
        m_arrCurLine = (nIdx >= 0 && nIdx < m_listLines.Count) ? m_listLines[nIdx] : null;
    }

    public string GetStringByName(string szName)
    {
        int nCol;
        if (m_arrCurLine == null || !m_dicColumn.TryGetValue(szName, out nCol) || nCol >= m_arrCurLine.Length)
        {
            return string.Empty;
        }
        return m_arrCurLine[nCol];
    }

    public int GetIntByName(string szName)
    {
        int nRet;
        string szCell = GetStringByName(szName).Trim();
        if (int.TryParse(szCell, NumberStyles.Integer, CultureInfo.InvariantCulture, out nRet))
        {
            return nRet;
        }
        return (int)GetFloatByName(szName);
    }

    public float GetFloatByName(string szName)
    {
        float fRet;
        if (float.TryParse(GetStringByName(szName).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fRet))
        {
            return fRet;
        }
        return 0f;
    }
}
