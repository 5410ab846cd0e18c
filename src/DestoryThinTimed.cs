/*
 * Destroys its GameObject once m_fDestoryTime seconds of scaled game time have passed, calling
 * DestoryCallback first if it is set.
 */
using UnityEngine;

public class DestoryThinTimed : MonoBehaviour
{
    public float m_fDestoryTime = 0;
    [HideInInspector]
    public Callback DestoryCallback;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        m_fDestoryTime -= Time.deltaTime;
        // A start time of zero or less destroys the object on its first Update.
        if (m_fDestoryTime <= 0)
        {
            if (DestoryCallback != null)
            {
                DestoryCallback();
            }
            GameObject.Destroy(gameObject);
        }
    }

    void OnDestroy()
    {

    }
}
