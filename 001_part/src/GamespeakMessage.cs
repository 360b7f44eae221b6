/*
 * Carries one Gamespeak call, Abe's or a Slig's, as a Message in the GamespeakInterface category.
 * Messenger.HandleMessage casts it back to this class and delivers it to each receiver's
 * GamespeakInterface method. Each constructor forwards the sender, an area argument and the
 * component filter to Init, then stores the call.
 */
using System;
using System.Collections.Generic;

public class GamespeakMessage : Message
{
    public enum Types
    {
        // Abe
        AbeHello,
        AbeFollowMe,
        AbeWait,
        AbeAngry,
        AbeWhistle1,
        AbeWhistle2,
        AbeFart,
        AbeLaugh,
        AbeChant,
        AbeChantStop,
        AbeAllOYa,

        // Slig
        SligHi,
        SligFreeze,
        SligGitIm,
        SligHereBoy,
        SligBS,
        SligLookOut,
        SligSmoBS,
        SligLaugh
    }

    /// <summary>
    /// The specific call, set once by a constructor and exposed read-only through Type.
    /// </summary>
    GamespeakMessage.Types m_eType;

    /// <summary>
    /// The four constructors differ only in the area argument forwarded to Init: a float range, an
    /// OOBB, a Sphere or a screen-space flag.
    /// </summary>
    public GamespeakMessage(GamespeakMessage.Types eGamespeakType, UnityEngine.Transform cSender, float fRange, List<Type> lstSendToComponents)
    {
        Init(Message.Types.GamespeakInterface, cSender, fRange, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    public GamespeakMessage(GamespeakMessage.Types eGamespeakType, UnityEngine.Transform cSender, OOBB cOOBB, List<Type> lstSendToComponents)
    {
        Init(Message.Types.GamespeakInterface, cSender, cOOBB, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    public GamespeakMessage(GamespeakMessage.Types eGamespeakType, UnityEngine.Transform cSender, Sphere cSphere, List<Type> lstSendToComponents)
    {
        Init(Message.Types.GamespeakInterface, cSender, cSphere, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    public GamespeakMessage(GamespeakMessage.Types eGamespeakType, UnityEngine.Transform cSender, bool bInScreenSpace, List<Type> lstSendToComponents)
    {
        Init(Message.Types.GamespeakInterface, cSender, bInScreenSpace, lstSendToComponents);

        m_eType = eGamespeakType;
    }

    /// <summary>
    /// Shares its name with the base member that Messenger switches on, so receivers read the call
    /// from the cast GamespeakMessage rather than from a Message reference.
    /// </summary>
    public GamespeakMessage.Types Type
    {
        get
        {
            return m_eType;
        }
    }
}
