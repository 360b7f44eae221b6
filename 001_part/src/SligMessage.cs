/*
 * Carries Slig events as a Message in the SligInterface category: beating hits and their end,
 * Mudokon searches, death, possession and depossession. Messenger delivers it to each receiver's
 * SligInterface method. Five constructors forward the sender and an area argument to Init, and
 * four of them also pass a component filter.
 */
using System;
using System.Collections.Generic;

public class SligMessage : Message
{
    public enum Types
    {
        BeatingHit,
        BeatingOver,
        MudokonSearch,
        Death,
        Possessed,
        Depossessed
    }

    /// <summary>
    /// The event kind, fixed at construction.
    /// </summary>
    SligMessage.Types m_eType;

    public SligMessage(SligMessage.Types eType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.SligInterface, cSender, fRange, lstSendToComponents);

        m_eType = eType;
    }

    public SligMessage(SligMessage.Types eType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.SligInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eType;
    }

    public SligMessage(SligMessage.Types eType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.SligInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eType;
    }

    public SligMessage(SligMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace, List<Type> lstSendToComponents)
    {
        Init(Message.Types.SligInterface, cSender, bInScreenSpace, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    /// <summary>
    /// Forwards no component list. Messenger's explicit-receiver overloads skip the
    /// SendToComponents check, while its broadcast and closest-candidate methods rely on it.
    /// </summary>
    public SligMessage(SligMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace)
    {
        Init(Message.Types.SligInterface, cSender, bInScreenSpace);

        m_eType = eGamespeakType;
    }

    /// <summary>
    /// Read from the cast SligMessage; the base category is what Messenger switches on.
    /// </summary>
    public SligMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
