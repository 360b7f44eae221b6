/*
 * Provides an enable flag and overridable Start and OnTriggerEnter hooks for trigger components.
 */
using UnityEngine;


public class TriggerBase : MonoBehaviour
{
    protected bool m_bEnabled = true;

    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }


    public virtual void OnTriggerEnter(Collider cCollider)
    {
    }

    public virtual void Start()
    {
    }


}
