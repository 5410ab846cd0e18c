/*
 * Holds process-wide AI tuning values that a caller resets with Normal, sets from a stage's table
 * row with SetLevelByStage, or scales with Strengthen; the read-only properties then return
 * whatever the most recent of these calls set.
 */
using UnityEngine;

public static class CGameDiffculty 
{
	private static int nAILookat = 0;
	private static int nAIFire = 0;
	private static int nAIStorage = 0;
	private static readonly int baseLookat = 30;
	private static readonly int baseFire = 60;
	private static readonly int baseStorage = 80;
	
	private static readonly float baseLogicMin = 0.3f;
	private static readonly float baseLogicMax = 1.3f;
	
	/// <summary>
	/// Until one of the setters runs, the integer values read 0 and the logic range reads 0.2 to
	/// 1.2, not the base values.
	/// </summary>
	private static float fAILogicMin = 0.2f;
	private static float fAILogicMax = 1.2f;
	
	public static void Normal()
	{
		nAILookat = baseLookat;
		nAIFire = baseFire;
		nAIStorage = baseStorage;
		fAILogicMin = baseLogicMin; 
		fAILogicMax = baseLogicMax; 
	}
	
	public static void SetLevelByStage(int stageID)
	{
		CTBLInfo.ST_Stage stg = CTBLInfo.Inst.GetStageByID(stageID);
		
		// Resetting first means a stage only overrides the rotation value, and an unknown stage ID
		// leaves every value at its base.
		Normal ();
		
		if (stg != null)
		{
			nAILookat = stg.nAIRotate;
		}
	}
	
	public static void Strengthen(int level)
	{
		// For level 10: rotate 40, fire 63, storage 82 (82.8 truncated), logic max 1.14.
		nAILookat = baseLookat + level;
		nAIFire = (int)(baseFire + level * 0.3f);
		nAIStorage = (int)(baseStorage + level * 0.28f);
		
		fAILogicMin = baseLogicMin; 
		fAILogicMax = baseLogicMax - level * 0.016f; 
	}
	
	public static int Rotate
	{
		get
		{
			return nAILookat;
		}
	}
	
	public static int Fire
	{
		get
		{
			return nAIFire;
		}
	}
	
	public static int Storage
	{
		get
		{
			return nAIStorage;
		}
	}
	
	public static float LogicMinTime
	{
		get
		{
			return fAILogicMin;
		}
	}
	
	public static float LogicMaxTime
	{
		get
		{
			return fAILogicMax;
		}
	}
}
