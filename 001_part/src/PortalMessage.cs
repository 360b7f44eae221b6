/*
 * Reports portal state changes, such as opening, open, closing, closed and escaping, as a Message
 * in the PortalInterface category. Messenger delivers it to each receiver's PortalInterface
 * method. The constructors vary only in the area argument given to Init.
 */
using System;
using System.Collections.Generic;

public class PortalMessage : Message
{
    public enum Types
    {
        PortalOpening,
        PortalOpen,
        PortalClosing,
        PortalClosed,
        PortalBirds,
        PortalWaiting,
        Escaping
    }

    /// <summary>
    /// The portal event, set once and exposed read-only by Type.
    /// </summary>
    PortalMessage.Types m_eType;

    public PortalMessage(PortalMessage.Types eType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.PortalInterface, cSender, fRange, lstSendToComponents);

        m_eType = eType;
    }

    public PortalMessage(PortalMessage.Types eType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.PortalInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eType;
    }

    public PortalMessage(PortalMessage.Types eType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.PortalInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eType;
    }

    public PortalMessage(PortalMessage.Types eType, UnityEngine.Transform cSender, bool bInScreenSpace, List<Type> lstSendToComponents)
    {
        Init(Message.Types.PortalInterface, cSender, bInScreenSpace, lstSendToComponents);

        m_eType = eType;
    }

    /// <summary>
    /// Read by receivers after Messenger's cast; this is distinct from the base category that
    /// Messenger switches on.
    /// </summary>
    public PortalMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
