/*
 * Messages carry an interface kind, a sender, an optional list of component types and one way of
 * choosing who receives them: a scalar range, an OOBB, a sphere, screen space or none. Each
 * subclass fixes its interface kind by passing one Message.Types value to a base Init overload
 * from every constructor, and keeps its own sub-kind in a private field. Receiver and Receivers
 * are open for the routing code to fill, and ResetMessage empties them without touching type,
 * range or sender, so the same object can be routed again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// Non - Serialisable, just temp messages
public class Message
{
	/// <summary>
	/// Base interface kind; every subclass below passes exactly one of these to Init, for example
	/// AbeMessage always uses AbeInterface.
	/// </summary>
	public enum Types
	{
		TakeDamageInterface,
		GamespeakInterface,
		NoiseInterface,
		FoundInterface,
		SligInterface,
		MudokonSlaveInterface,
		PortalInterface,
		AbeInterface,
		ScrabInterface,
		ElevatorInterface,
		ElumInterface
	};

	/// <summary>
	/// Tells a receiver which of m_fRange, m_cOOBB or m_cSphere is meaningful; each Init overload
	/// sets only the field that matches its shape.
	/// </summary>
	public enum RangeTypes
	{
		Range,
		OOBB,
		Sphere,
		Screen,
		None
	};
	
	protected Message.Types m_eMessageType;// Message Class Type Needed for laters internal switch statements
	/// <summary>
	/// A new message starts at Range, the enum's first value, so the float Init with fRange of zero
	/// or less leaves RangeType as Range and Range as 0.
	/// </summary>
	private Message.RangeTypes m_eRangeType; // Type of range Needed for laters internal switch statements if range is specified
	protected float m_fRange;
	protected OOBB m_cOOBB;
	protected Sphere m_cSphere;
	protected Transform m_cSender;// The original sender of the message, used for relaying messages (Player Controller to Input Controller to Message Controller etc)
	protected Transform m_cReceiver;
	/// <summary>
	/// Created once per message and reused; ResetMessage clears it rather than replacing it.
	/// </summary>
	private List<Transform> m_lstReceivers = new List<Transform>();
	/// <summary>
	/// Stays null when a message is built through the three-argument Init, which never assigns it,
	/// unless set later through SendToComponents.
	/// </summary>
	private List<System.Type> m_lstSendToComponents;

	public Message.Types Type { get { return m_eMessageType; } }
	public Message.RangeTypes RangeType { get { return m_eRangeType; } }
	public float Range { get { return m_fRange; } }
	public OOBB OOBB { get { return m_cOOBB; } }
	public Sphere Sphere { get { return m_cSphere; } }
	public Transform Sender { get { return m_cSender; } }
	public Transform Receiver { get { return m_cReceiver; } set { m_cReceiver = value; } }
	public List<Transform> Receivers { get { return m_lstReceivers; } }
	public List<System.Type> SendToComponents { get { return m_lstSendToComponents; } set { m_lstSendToComponents = value; } }

	/// <summary>
	/// Only a positive fRange is stored: fRange 5 gives RangeType Range and Range 5, while fRange 0
	/// or -1 changes neither field, so both keep whatever they held before.
	/// </summary>
	public void Init(Message.Types eType, Transform cSender, float fRange, List<System.Type> lstSendToComponents)
	{
		m_eMessageType = eType;
		if (fRange > 0)
		{
			m_fRange = fRange;
			m_eRangeType = RangeTypes.Range;
		}
		m_cSender = cSender;
		m_lstSendToComponents = lstSendToComponents;
	}
	
	public void Init(Message.Types eType, Transform cSender, OOBB cOOBB, List<System.Type> lstSendToComponents)
	{
		m_eMessageType = eType;
		m_cOOBB = cOOBB;
		m_eRangeType = RangeTypes.OOBB;	
		m_cSender = cSender;
		m_lstSendToComponents = lstSendToComponents;
	}
	
	public void Init(Message.Types eType, Transform cSender, Sphere cSphere, List<System.Type> lstSendToComponents)
	{
		m_eMessageType = eType;
		m_cSphere = cSphere;
		m_eRangeType = RangeTypes.Sphere;	
		m_cSender = cSender;
		m_lstSendToComponents = lstSendToComponents;
	}

	/// <summary>
	/// bInScreenSpace true selects Screen, false selects None; no shape field is set in either
	/// case.
	/// </summary>
	public void Init(Message.Types eType, Transform cSender, bool bInScreenSpace, List<System.Type> lstSendToComponents)
	{
		m_eMessageType = eType;
		m_cSender = cSender;
		if (bInScreenSpace)
		{
			m_eRangeType = RangeTypes.Screen;
		}
		else
		{
			m_eRangeType = RangeTypes.None;
		}
		m_lstSendToComponents = lstSendToComponents;
	}
	
	/// <summary>
	/// Same as the overload above except that the component list is left as it was.
	/// </summary>
	public void Init(Message.Types eType, Transform cSender, bool bInScreenSpace)
	{
		m_eMessageType = eType;
		m_cSender = cSender;
		if (bInScreenSpace)
		{
			m_eRangeType = RangeTypes.Screen;
		}
		else
		{
			m_eRangeType = RangeTypes.None;
		}
	}

	//----------------
	// Reset the Messege
	//----------------
	public void ResetMessage()
	{
		// Only the receiver fields are cleared; an empty or missing list is left alone.
		if (m_cReceiver != null)
		{
			m_cReceiver = null;
		}
		if((m_lstReceivers!=null) && (m_lstReceivers.Count>0))
		{
			m_lstReceivers.Clear();
		}
	}
}

public class AbeMessage : Message
{
	public enum Types
	{
		Death,
		MountLeft,
		MountRight,
		MountedIdle,
		MountedWalk,
		MountedRun,
		MountedTurn,
		MountedHop,
		MountedHopWalk,
		MountedHopRun,
		MountedHopFall,
		MountedHopFallWalk,
		MountedHopFallRun,
		DismountLeft,
		DismountRight,
		ElevatorEnter,
		ElevatorExit,
		CargoElevatorEvacuate,
		ClawsOut
	};

	private AbeMessage.Types m_eType;
	/// <summary>
	/// This property hides Message.Type, so a reference typed as Message returns AbeInterface while
	/// one typed as AbeMessage returns the Abe sub-kind.
	/// </summary>
	public AbeMessage.Types Type { get { return m_eType; } }
	/// <summary>
	/// The sub-kind is stored before Init, which is harmless because Init never touches m_eType.
	/// </summary>
	public AbeMessage(AbeMessage.Types eType, Transform cSender, float fRange, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.AbeInterface, cSender, fRange, lstSendToComponents);
	}
	
	public AbeMessage(AbeMessage.Types eType, Transform cSender, OOBB cOOBB, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.AbeInterface, cSender, cOOBB, lstSendToComponents);
	}
	
	public AbeMessage(AbeMessage.Types eType, Transform cSender, Sphere cSphere, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.AbeInterface, cSender, cSphere, lstSendToComponents);
	}
	
	public AbeMessage(AbeMessage.Types eType, Transform cSender, bool bInScreenSpace, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.AbeInterface, cSender, bInScreenSpace, lstSendToComponents);
	}
}

public class ElevatorMessage : Message
{
	public enum Types
	{
		EnterStation,
		ExitStation
	};

	private ElevatorMessage.Types m_eType;
	/// <summary>
	/// Unlike the other subclasses this Type is settable, so a message can be switched between
	/// EnterStation and ExitStation after construction.
	/// </summary>
	public ElevatorMessage.Types Type { get { return m_eType; } set { m_eType = value; } }
	public ElevatorMessage(ElevatorMessage.Types eType, Transform cSender, float fRange, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.ElevatorInterface, cSender, fRange, lstSendToComponents);
		m_eType = eType;
	}
	
	public ElevatorMessage(ElevatorMessage.Types eType, Transform cSender, OOBB cOOBB, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.ElevatorInterface, cSender, cOOBB, lstSendToComponents);
		m_eType = eType;
	}
	
	public ElevatorMessage(ElevatorMessage.Types eType, Transform cSender, Sphere cSphere, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.ElevatorInterface, cSender, cSphere, lstSendToComponents);
		m_eType = eType;
	}
	
	/// <summary>
	/// This overload takes no component list, so SendToComponents stays null unless assigned later.
	/// </summary>
	public ElevatorMessage(ElevatorMessage.Types eType, Transform cSender, bool bInScreenSpace)
	{
		Init(Message.Types.ElevatorInterface, cSender, bInScreenSpace);
		m_eType = eType;
	}
}

public class ElumMessage : Message
{
	public enum Types
	{
		Fall,
		Land,
		SwattedBees,
		
	};

	private ElumMessage.Types m_eType;
	public ElumMessage.Types Type { get { return m_eType; } }
	public ElumMessage(ElumMessage.Types eType, Transform cSender, float fRange, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.ElumInterface, cSender, fRange, lstSendToComponents);
	}
	
	public ElumMessage(ElumMessage.Types eType, Transform cSender, OOBB cOOBB, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.ElumInterface, cSender, cOOBB, lstSendToComponents);
	}
	
	public ElumMessage(ElumMessage.Types eType, Transform cSender, Sphere cSphere, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.ElumInterface, cSender, cSphere, lstSendToComponents);
	}
	
	public ElumMessage(ElumMessage.Types eType, Transform cSender, bool bInScreenSpace, List<System.Type> lstSendToComponents)
	{
		m_eType = eType;
		Init(Message.Types.ElumInterface, cSender, bInScreenSpace, lstSendToComponents);
	}
}

/// <summary>
/// Carries no sub-kind of its own; receivers can tell it apart only by the FoundInterface base
/// type.
/// </summary>
public class FoundMessage : Message
{
	public FoundMessage(Transform cSender, float fRange, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.FoundInterface, cSender, fRange, lstSendToComponents);
	}
	
	public FoundMessage(Transform cSender, OOBB cOOBB, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.FoundInterface, cSender, cOOBB, lstSendToComponents);
	}
	
	public FoundMessage(Transform cSender, Sphere cSphere, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.FoundInterface, cSender, cSphere, lstSendToComponents);
	}
	
	public FoundMessage(Transform cSender, bool bInScreenSpace, List<System.Type> lstSendToComponents)
	{
		Init(Message.Types.FoundInterface, cSender, bInScreenSpace, lstSendToComponents);
	}
}
