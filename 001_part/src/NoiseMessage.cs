/*
 * Describes a noise event, ranging from plain noise to shooting, alarms and speech, as a Message
 * in the NoiseInterface category. Messenger delivers it to each receiver's NoiseInterface method.
 * Each of the four constructors hands the sender, area argument and component filter to Init and
 * records the noise kind.
 */
using System;
using System.Collections.Generic;

public class NoiseMessage : Message
{
    public enum Types
    {
        Noise,
        SuspiciousNoise,
        LoudNoise,
        Shooting,
        Alarm,
        Speaking
    }

    /// <summary>
    /// The noise kind, fixed at construction.
    /// </summary>
    NoiseMessage.Types m_eType;

    public NoiseMessage(NoiseMessage.Types eType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.NoiseInterface, cSender, fRange, lstSendToComponents);

        m_eType = eType;
    }

    public NoiseMessage(NoiseMessage.Types eType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.NoiseInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eType;
    }

    public NoiseMessage(NoiseMessage.Types eType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.NoiseInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eType;
    }

    /// <summary>
    /// The screen-space variant: its parameter has a different name, but it sets the same noise
    /// kind.
    /// </summary>
    public NoiseMessage(NoiseMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace, List<Type> lstSendToComponents)
    {
        Init(Message.Types.NoiseInterface, cSender, bInScreenSpace, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    public NoiseMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
