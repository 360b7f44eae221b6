/*
 * Carries a Mudokon slave event, the single kind BeatingReady, as a Message in the
 * MudokonSlaveInterface category. Messenger casts it back to this class and delivers it to each
 * receiver's MudokonSlaveInterface method. The constructors differ only in the area argument
 * forwarded to Init, and one of them takes no component filter.
 */
using System;
using System.Collections.Generic;

public class MudokonSlaveMessage : Message
{
    public enum Types
    {
        BeatingReady
    }

    /// <summary>
    /// The event kind, set once at construction and read through Type.
    /// </summary>
    MudokonSlaveMessage.Types m_eType;

    public MudokonSlaveMessage(MudokonSlaveMessage.Types eType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.MudokonSlaveInterface, cSender, fRange, lstSendToComponents);

        m_eType = eType;
    }

    public MudokonSlaveMessage(MudokonSlaveMessage.Types eType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.MudokonSlaveInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eType;
    }

    public MudokonSlaveMessage(MudokonSlaveMessage.Types eType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.MudokonSlaveInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eType;
    }

    public MudokonSlaveMessage(MudokonSlaveMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace, List<Type> lstSendToComponents)
    {
        Init(Message.Types.MudokonSlaveInterface, cSender, bInScreenSpace, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    /// <summary>
    /// The only overload that forwards no component list to Init. Messenger's broadcast and
    /// closest-candidate methods read SendToComponents, whereas the explicit-receiver SendMessage
    /// overloads do not.
    /// </summary>
    public MudokonSlaveMessage(MudokonSlaveMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace)
    {
        Init(Message.Types.MudokonSlaveInterface, cSender, bInScreenSpace);

        m_eType = eGamespeakType;
    }

    /// <summary>
    /// Receivers read this after Messenger has cast the message to MudokonSlaveMessage.
    /// </summary>
    public MudokonSlaveMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
