/*
 * Keeps a shared static list of every live Zappable, adding each in Awake and removing it in
 * OnDestroy. It also settles which Transform is the point to aim at.
 */
using UnityEngine;
using System.Collections.Generic;

public class Zappable : MonoBehaviour
{
    /// <summary>
    /// 32 is only the starting capacity, and entries stay listed until their object is destroyed.
    /// </summary>
    public static List<Zappable> m_lstSceneZappables = new List<Zappable>(32);

    [SerializeField]
    private Transform m_target;
    public Transform target
    {
        get
        {
            return this.m_target;
        }
        set
        {
            this.m_target = value;
        }
    }

    public Transform m_cShrykullLighteningParent;
    public bool m_cHasBeenZapped;
    public float m_fShrykullImpactEffectOffset = 0.5f;

    void Awake()
    {
        if (target == null)
        {
            // The target comes from the serialized field if set, else a direct child named "Zap
            // Target", else this object's own transform.
            target = transform.FindChild("Zap Target");

            if (target == null)
            {
                target = transform;
            }
        }
        m_lstSceneZappables.Add(this);
    }

    void OnDestroy()
    {
        m_lstSceneZappables.Remove(this);
    }

}
