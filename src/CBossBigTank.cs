/*
 * Moves this boss tank each frame once its timers allow, and unless its guid matches the player's
 * tank it calls Direction(-2) at random intervals. CanMove stops movement when a probe ray along
 * the facing direction hits a collider that TerrainCheck rejects.
 */
using UnityEngine;

public class CBossBigTank : CBossTrain {

	public Transform[] tranCheckDir;
	
	void Update ()
	{
		// When the idle countdown runs out, the state is forced back to default, which the move
		// branch below requires.
		m_fIdleTime -= Time.deltaTime;
		if(m_fIdleTime <= 0f)
		{
			m_emState = EM_State.EM_State_Default;
        }
        if ((m_fWaitTime <= 0) && (m_emState == EM_State.EM_State_Default)
            && !CStartHelperMgr.Instance.bStartHelping)
        {
			this.Move();
			
			if(m_guid != CTankManager.Instance.Self.Guid)
			{
				m_fNextReDirTime-= Time.deltaTime;
				if(m_fNextReDirTime <= 0f)
				{
					bool isFound = false;

					if(!isFound)
					{
						Direction(-2);
					}
					// The countdown is restarted through RandomTime(3, 6) after each redirect.
					m_fNextReDirTime = RandomTime(3, 6);
				}
			}
		}	
	}

	protected override bool CanMove(float fDistance)
	{
		int nlayerMask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Enemy") 
			| 1 << LayerMask.NameToLayer("Bullets") | 1 << LayerMask.NameToLayer("Border");
		RaycastHit hit;
		
		Vector3 dir = Constants.GetDirectionByInt(m_nDirection).normalized;
		for(int i = 0; i < 9; i ++)
		{
			// These skips keep only the probe points on the side facing the move. For dir.x > 0
			// only column i%3 = 0 remains, and its offsetH is Vector3.left * -1 * 0.45, which is
			// 0.45 toward +x.
			if(dir.x > 0 && i%3 - 1 >= 0)
			{
				continue;
			}
			if(dir.x < 0 && i%3 - 1 <= 0)
			{
				continue;
			}
			if(dir.z > 0 && i/3 - 1 <= 0)
			{
				continue;
			}
			if(dir.z < 0 && i/3 - 1 >= 0)
			{
				continue;
			}

			Vector3 offsetH = Vector3.left*(i%3 - 1)*0.45f;
			Vector3 offsetV = Vector3.forward*(i/3 - 1)*0.45f;
			bool bMainRay = dir.x > 0 && dir.y > 0;
			// Each probe point casts three rays, shifted by dir plus the directions at the
			// neighbouring indices modulo 4; for example, index 0 uses 3 and 1.
			Vector3[] dirOffset = {dir + 
				Constants.GetDirectionByInt((4 + m_nDirection - 1)% 4),
				dir*1, dir +
				Constants.GetDirectionByInt((4 + m_nDirection + 1) % 4)};

			for (int j = 0; j < dirOffset.Length; j++) {
				
				Vector3 rayPosition = transform.position + Vector3.up * 0.2f + offsetH + offsetV + dirOffset[j];

				// 绘制射线
				Debug.DrawRay(rayPosition, dir);

				// j/3 is integer division and j stays below 3, so every ray length is just
				// fDistance.
				if (Physics.Raycast(rayPosition, dir, out hit, fDistance + 1f*(j/3), nlayerMask))
				{
					if(hit.collider != null && !TerrainCheck(hit))
					{
						// A blocking hit ends the check; after a passable one the later probes are tried.
						return false;
					}
				}
			}
		}
		
		return true;
	}
}
