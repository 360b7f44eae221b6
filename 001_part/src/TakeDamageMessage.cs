/*
 * Describes damage dealt to a receiver as a Message in the TakeDamageInterface category, with a
 * cause, an amount and a wait time. Messenger delivers it to each receiver's TakeDamageInterface
 * method. Each constructor passes the sender and an area argument to Init and stores the three
 * values; two of them pass false for the screen-space flag instead of taking an area. DamageAmount
 * can be changed after construction, while the cause and wait time cannot.
 */
using System;
using System.Collections.Generic;

public class TakeDamageMessage : Message
{
    public enum Types
    {
        Explosion,
        Shot,
        Fall,
        Bees,
        Bat,
        Zap,
        Grinder,
        Scrab,
        DeathPlane,
        Slog,
        Paramite,
        Impender,
        Gas,
        SwingingRock,
        SlingShot,
        Depossession,
        Shrykull,
        FallingMeat,
        UnderfloorMeatGrinder,
        Other
    }

    TakeDamageMessage.Types m_eType;
    /// <summary>
    /// The amount of damage, and the only value here with a setter.
    /// </summary>
    int m_nDamageAmount;
    /// <summary>
    /// The wait time, exposed as YieldWait and stored as given, with no range check.
    /// </summary>
    float m_fWaitTime;

    public TakeDamageMessage(Types eDamageType, int nDamageAmount, float fWaitTime, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.TakeDamageInterface, cSender, fRange, lstSendToComponents);

        m_eType = eDamageType;
        m_nDamageAmount = nDamageAmount;
        m_fWaitTime = fWaitTime;
    }

    public TakeDamageMessage(Types eDamageType, int nDamageAmount, float fWaitTime, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.TakeDamageInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eDamageType;
        m_nDamageAmount = nDamageAmount;
        m_fWaitTime = fWaitTime;
    }

    public TakeDamageMessage(Types eDamageType, int nDamageAmount, float fWaitTime, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.TakeDamageInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eDamageType;
        m_nDamageAmount = nDamageAmount;
        m_fWaitTime = fWaitTime;
    }

    /// <summary>
    /// Takes no area parameter: passes false as Init's screen-space flag, together with the
    /// component filter.
    /// </summary>
    public TakeDamageMessage(Types eDamageType, int nDamageAmount, float fWaitTime, UnityEngine.Transform cSender, List<Type> lstSendToComponents)
    {
        Init(Message.Types.TakeDamageInterface, cSender, false, lstSendToComponents);

        m_eType = eDamageType;
        m_nDamageAmount = nDamageAmount;
        m_fWaitTime = fWaitTime;
    }
    
    /// <summary>
    /// Same as the overload above, but without a component list.
    /// </summary>
    public TakeDamageMessage(Types eDamageType, int nDamageAmount, float fWaitTime, UnityEngine.Transform cSender)
    {
        Init(Message.Types.TakeDamageInterface, cSender, false);
        
        m_eType = eDamageType;
        m_nDamageAmount = nDamageAmount;
        m_fWaitTime = fWaitTime;
    }
    
    public TakeDamageMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }

    /// <summary>
    /// Messenger hands the same instance to each receiver in turn, so a receiver that sets this
    /// changes the amount seen by every receiver after it.
    /// </summary>
    public int DamageAmount
    {
        get
        {
            return m_nDamageAmount;
        }
        set
        {
            m_nDamageAmount = value;
        }
    }

    public float YieldWait
    {
        get
        {
            return m_fWaitTime;
        }
    }
}
