/*
 * Signals a Scrab fight outcome, ScrabFightLoser, as a Message in the ScrabInterface category that
 * Messenger delivers to each receiver's ScrabInterface method.
 */
using System;
using System.Collections.Generic;

public class ScrabMessage : Message
{
    public enum Types
    {
        ScrabFightLoser
    }

    /// <summary>
    /// The event kind, fixed at construction.
    /// </summary>
    ScrabMessage.Types m_eType;

    public ScrabMessage(ScrabMessage.Types eType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.ScrabInterface, cSender, fRange, lstSendToComponents);

        m_eType = eType;
    }

    public ScrabMessage(ScrabMessage.Types eType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.ScrabInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eType;
    }

    public ScrabMessage(ScrabMessage.Types eType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.ScrabInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eType;
    }

    /// <summary>
    /// Unlike the other three constructors, this one forwards no component list. The
    /// explicit-receiver SendMessage overloads ignore SendToComponents, while the broadcast and
    /// closest-candidate methods read it.
    /// </summary>
    public ScrabMessage(ScrabMessage.Types eType, UnityEngine.Transform cSender, bool bInScreenSpace)
    {
        Init(Message.Types.ScrabInterface, cSender, bInScreenSpace);

        m_eType = eType;
    }

    public ScrabMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
