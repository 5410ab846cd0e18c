/*
 * Spins its object about world up at fSpeed degrees per second.
 */
using UnityEngine;

public class CRotationObj : MonoBehaviour {

	public float fSpeed = 10.0f;

	void Update()
	{		
		transform.Rotate(Vector3.up * Time.deltaTime * fSpeed, Space.World);
	}
}
