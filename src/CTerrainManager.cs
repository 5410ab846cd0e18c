/*
 * A process-wide singleton that tracks obstacles by Guid in two registries, one for all obstacles
 * and one for towers. It also keeps a grid of cells keyed by (x, y), each marked empty or
 * occupied. ResetTerrainPos builds the grid, AddTerrain and RemoveTerrain keep cell states in step
 * with obstacles at nXIdx/nYIdx, and GetRandomEmptyPos picks a free cell. ClearAllTerrain empties
 * all three maps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CTerrainManager 
{
    /// <summary>
    /// Compares cells by coordinates, so separately created ST_TerrainPos objects find the same
    /// dictionary entry.
    /// </summary>
    public class TerrainPosCompare : IEqualityComparer<ST_TerrainPos>
    {
        public bool Equals(ST_TerrainPos t1, ST_TerrainPos t2)
        {
            // A null cell never equals anything, not even another null.
            if (t1 == null || t2 == null)
            {
                return false;
            }
            return (t1.nX == t2.nX && t1.nY == t2.nY);
        }
        public int GetHashCode(ST_TerrainPos info)
        {
            // For example, (3, 2) hashes from 203. Distinct cells such as (100,0) and (0,1) can
            // share a hash, and Equals then tells them apart.
            return (info.nX + info.nY * 100).GetHashCode();
        }
    }

    public class ST_TerrainPos
    {
        public int nX = -1;
        public int nY = -1;
        public ST_TerrainPos( int x, int y )
        {
            nX = x;
            nY = y;
        }
    }

    public class ST_TerrainState
    {
        // 0：空，1：建筑
        public int nState = 0;
    }

    /// <summary>
    /// Must use posComparer, because with default reference equality every lookup by a fresh
    /// ST_TerrainPos would miss.
    /// </summary>
    public Dictionary<ST_TerrainPos, ST_TerrainState> m_dicTerrainPos = new Dictionary<ST_TerrainPos, ST_TerrainState>( posComparer );

    // 所有机关
    private Dictionary<Guid, CTerrainBase> m_dicAllTerrain = new  Dictionary<Guid, CTerrainBase>();

    // 碉堡机关
    private Dictionary<Guid, CTerrainBase> m_dicTerrainTower = new Dictionary<Guid, CTerrainBase>();

    private CTerrainManager() { }

    // Set before the instance below, whose grid is built with it.
    public static TerrainPosCompare posComparer = new TerrainPosCompare();

    private static CTerrainManager _instance = new CTerrainManager();

    public static CTerrainManager Instance
    {
        get { return _instance; }
    }

    public void ResetTerrainPos(int nXStart=-6, int nXEnd=6, int nYStart=-6, int nYEnd=6 )
    {
        m_dicTerrainPos.Clear();
        // The default range of -6 to 6 on both axes gives a 13 by 13 grid of 169 empty cells.
        m_dicTerrainPos = new Dictionary<ST_TerrainPos, ST_TerrainState>(posComparer);
        for (int j = nYStart; j <= nYEnd; j++)
        {
            for (int i = nXStart; i <= nXEnd; i++)
            {
                SetTerrainPosState( new ST_TerrainPos(i,j), 0);
            }
        }
    }

    public bool IsEmptyTerrain( int nX, int nY)
    {
        ST_TerrainState info = null;
        // Cells outside the grid count as not empty.
        if ( m_dicTerrainPos.TryGetValue( new ST_TerrainPos( nX,nY ), out info ) && info.nState == 0 )
        {
            return true;
        }
        return false;
    }

    public void SetTerrainPosState( ST_TerrainPos pos, int nState)
    {
        ST_TerrainState info = null;

        if (m_dicTerrainPos.TryGetValue(pos, out info ))
        {
            info.nState = nState;
        }
        else
        {
            info = new ST_TerrainState();
            info.nState = nState;
            // A copy of the key is stored, so later changes to the caller's object cannot disturb
            // the dictionary.
            m_dicTerrainPos.Add(new ST_TerrainPos(pos.nX, pos.nY), info);
        }
    }

    public ST_TerrainPos GetRandomEmptyPos()
    {
        List<ST_TerrainPos> list = new List<ST_TerrainPos>();
        foreach(var key in m_dicTerrainPos.Keys)
        {
            if (IsEmptyTerrain(key.nX, key.nY))
            {
                list.Add(key);
            }
        }

        // The int overload of Range excludes the upper bound, so num is a valid index whenever the
        // list is non-empty.
        int num = UnityEngine.Random.Range(0, list.Count);
        if ( list.Count > 0 )
        {
            return list[num];
        }
        return null;
    }

    public void AddTerrain(CTerrainBase pTerrain, bool bRecordPos = false)
    {
        // Adding the same obstacle twice throws, because Dictionary.Add rejects duplicate keys.
        m_dicAllTerrain.Add(pTerrain.Guid, pTerrain);
        if ( bRecordPos )
        {
            ST_TerrainPos pos = new ST_TerrainPos( pTerrain.nXIdx, pTerrain.nYIdx);
            SetTerrainPosState(pos, 1);
        }
    }

    public void RemoveTerrain(CTerrainBase pTerrain)
    {
        // Unlike AddTerrain, this always writes the cell, and adds an empty cell at that index if
        // the grid lacked it.
        SetTerrainPosState(new ST_TerrainPos(pTerrain.nXIdx, pTerrain.nYIdx), 0);
        m_dicAllTerrain.Remove(pTerrain.Guid);
    }

	/// <summary>
	/// 所有机关
	/// </summary>
	public Dictionary<Guid, CTerrainBase> AllTowers { get { return m_dicAllTerrain; } }

    public void AddTerrainTower(CTerrainBase pTower)
    {
        m_dicTerrainTower.Add(pTower.Guid, pTower);
    }

    public void RemoveTerrainTower(CTerrainBase pTower)
    {
        m_dicTerrainTower.Remove(pTower.Guid);
    }

    public int GetTerrainTowerCount()
    {
        return m_dicTerrainTower.Count;
    }

    /// <summary>
    /// 碉堡机关
    /// </summary>
    public Dictionary<Guid, CTerrainBase> TerrainTowers
    {
        get { return m_dicTerrainTower; }
    }

    public void ClearAllTerrain()
    {
        // After this, IsEmptyTerrain returns false everywhere until ResetTerrainPos rebuilds the
        // grid.
        m_dicTerrainPos.Clear();
        m_dicAllTerrain.Clear();
        m_dicTerrainTower.Clear();
    }
}
