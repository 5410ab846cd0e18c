/*
 * Holds game-wide tuning values, saved-setting key names and conversions between movement vectors
 * and four direction codes. Directions lie on the XZ plane with up as +Z, coded 0 right, 1 down, 2
 * left and 3 up.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constants
{
	public Constants()
	{
        
	}


	//定义游戏内部方向量
	private static readonly Vector3 DIR_NONE = new Vector3( 0.0f, 0.0f, 0.0f );
	private static readonly Vector3 DIR_LEFT = new Vector3( -1.0f, 0.0f, 0.0f );
	private static readonly Vector3 DIR_RIGHT = new Vector3( 1.0f, 0.0f, 0.0f );
	private static readonly Vector3 DIR_UP = new Vector3( 0.0f, 0.0f, 1.0f );
	private static readonly Vector3 DIR_DOWN = new Vector3( 0.0f, 0.0f, -1.0f );

	//定义属性乘子
	public static readonly float MAXHP = 3000;		        // 最大血量
	public static readonly float MAXATT = 1000;		        // 最大攻击力
	public static readonly float MAXATTSPEED = 10;		    // 最大攻速
	public static readonly int   HPLERP = 1500;		        // 血量乘子
	public static readonly int   ATKLERP = 1000;		    // 攻击乘子
	public static readonly float MAXMOVE = 5;		        // 最大移动速度
	public static readonly float MAXCOMMON = 5;		        // 最大普攻速度
	public static readonly float MAXATKCD = 1;		        // 最大攻击CD
	public static readonly float MAXSCORE = 100;		    // 每项衡量值的最大值

	public static readonly float MAX_COMMON_PRORATE = 0.5f; // 普攻加速上限

	public static readonly int EVERYSPRECOVERY = 1;		    // 体力初始恢复（体力满的时候可以点击购买锦标赛入场券）
	public static readonly int MAXSPHEART = 5;		        // 体力初始值（初始化最大值为MAXSPHEART，这时不能点击购买锦标赛入场券，只有体力真正满的时候才能点击购买）
	public static readonly int MAXSPVPCOUNT = 5;			// 每天开始PVP得战斗次数
	/// <summary>
	/// The stamina cap is the starting value plus 99, so 104.
	/// </summary>
	public static readonly int MAXSP = MAXSPHEART + 99;		// 体力最大值
    public static readonly string SZSPRECOVERYTIME = "recoverTimeSp";       // 体力重新计时的时间
    public static readonly string SZMAXSP = "maxSp";        // 体力保存的时候是否满格（通过体力满格状态来计算体力恢复）
    public static readonly string SZOLPRESENTTIME = "OLTime";   // 在线礼包保存的时间

	/// <summary>
	/// Returns the first axis within 45 degrees of dir, testing right, down, left, then up. A
	/// vector exactly on a diagonal, such as (1, 0, 1), is 45° from both right and up, so it
	/// matches none and gives -1.
	/// </summary>
	public static int GetIntByDirection( Vector3 dir )
	{
		if( ( Vector3.Angle( DIR_RIGHT, dir ) ) < 45.0f )
		{
			return 0;
		}
		if( ( Vector3.Angle( DIR_DOWN, dir ) ) < 45.0f )
		{
			return 1;
		}
		if( ( Vector3.Angle( DIR_LEFT, dir ) ) < 45.0f )
		{
			return 2;
		}
		if( ( Vector3.Angle( DIR_UP, dir ) ) < 45.0f )
		{
			return 3;
		}
		return -1;
	}

	/// <summary>
	/// Inverse of GetIntByDirection. Any other code, including -1, maps to the zero vector.
	/// </summary>
	public static Vector3 GetDirectionByInt( int dir )
	{
		switch( dir )
		{
			case 3: return DIR_UP;
			case 2: return DIR_LEFT;
			case 1: return DIR_DOWN;
			case 0: return DIR_RIGHT;
			default: return DIR_NONE;
		}
	}

    /// <summary>
    /// Filled on the first call with a single entry, shop ID 11 mapped to 0. Any other shop ID
    /// returns 0 because TryGetValue leaves the default.
    /// </summary>
    private static Dictionary<int, int> m_dicGoogleSKU = new Dictionary<int, int>();
    public static int GetGoogleSKU(int nShopID)
    {
        if (m_dicGoogleSKU.Count <= 0)
        {
            m_dicGoogleSKU.Add(11, 0);
        }
        int nSKU = 0;
        m_dicGoogleSKU.TryGetValue(nShopID, out nSKU);
        return nSKU;
    }
}
