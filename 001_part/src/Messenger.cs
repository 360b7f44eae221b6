/*
 * Routes a Message to scene objects listed in ScriptedObject.ScriptedObjects. Every public entry
 * point first calls ResetMessage on the message. It then picks receivers in one of three ways: a
 * broadcast within the message's area, an explicit receiver or list, or the single nearest
 * candidate in world space or along a shared Bezier spline. An object qualifies as a candidate
 * when it carries at least one component type from SendToComponents and is not the sender.
 * Delivery always goes through HandleMessage, which uses the message's category to name the Unity
 * method invoked on the receiver.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    /// <summary>
    /// Sends message to all ScriptedObjects with the correct script properties within the Range, OOBB, Sphere, on screen, or unlimited depending on Range Type.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
	public static void SendMessage(Message cMessage)
	{
        // ResetMessage runs before any filtering or delivery, so whatever it clears is cleared
        // before the first receiver sees the message.
        cMessage.ResetMessage();

        List<UnityEngine.Transform> lstComponentGameObjects = new List<UnityEngine.Transform>();
		// Collects candidates. The inner break stops at the first matching component type, so an
		// object carrying two listed types is added once and receives the message once. The sender
		// is excluded even if it has a listed component.
		for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
		{
			for(int j = 0; j < cMessage.SendToComponents.Count; j++)
			{
				if(ScriptedObject.ScriptedObjects[i].GetComponent(cMessage.SendToComponents[j]) != null && ScriptedObject.ScriptedObjects[i].transform != cMessage.Sender)
				{
					lstComponentGameObjects.Add(ScriptedObject.ScriptedObjects[i].transform);
					break;
				}					
			}
		}
		
		// Filters by the message's area. The same message instance is passed to each receiver in
		// turn, in ScriptedObjects order.
		for(int i = 0; i < lstComponentGameObjects.Count; i++)
		{	
			switch(cMessage.RangeType)
			{
				case Message.RangeTypes.Range:
					// Compares squared lengths to avoid a square root. The test is strict: with
					// Range 5 (25 squared), an object exactly 5 units away is skipped, while
					// SendMessageToClosestWithinRange uses <= and would include it. Reads
					// Sender.position, so Sender must be set.
					if((lstComponentGameObjects[i].position - cMessage.Sender.position).sqrMagnitude < cMessage.Range * cMessage.Range)
					{
						HandleMessage(cMessage, lstComponentGameObjects[i]);
					}
					break;
				case Message.RangeTypes.OOBB:
					if(cMessage.OOBB.Contains(lstComponentGameObjects[i].position))
					{
						HandleMessage(cMessage, lstComponentGameObjects[i]);
					}
					break;
				case Message.RangeTypes.Sphere:
					if(cMessage.Sphere.Contains(lstComponentGameObjects[i].position))
					{
						HandleMessage(cMessage, lstComponentGameObjects[i]);
					}
					break;
                case Message.RangeTypes.Screen:
				    // Converts the position to viewport coordinates of the camera held in App's
				    // m_AbeCam, where the visible area spans 0 to 1 on x and y. The bounds are
				    // inclusive and only x and y are tested.
				    UnityEngine.Vector3 vecPos = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(lstComponentGameObjects[i].position);
				    if(vecPos.x >= 0.0f && vecPos.x <= 1.0f && vecPos.y >= 0.0f && vecPos.y <= 1.0f)
				    {
						HandleMessage(cMessage, lstComponentGameObjects[i]);
				    }
				    break;
                // No area limit: every gathered candidate receives the message.
                case Message.RangeTypes.None:
                        HandleMessage(cMessage, lstComponentGameObjects[i]);
                    break;
                // Any other range type delivers to nobody.
                default:
					break; 
			}
		}
	}

    /// <summary>
    /// Sends message to the receiver passed in as long as it contains the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    /// <param name="cReceiver"> Receiver to receive the message. </param>
	public static void SendMessage(Message cMessage, UnityEngine.Transform cReceiver)
	{
        // Delivers directly, with no check of SendToComponents, sender or area. A receiver without
        // a matching method ignores the call, since HandleMessage passes DontRequireReceiver.
        cMessage.ResetMessage();
        HandleMessage(cMessage, cReceiver);
	}

    /// <summary>
    /// Sends message to the receivere passed in with a list as long as they contains the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    /// <param name="lstReceivers"> List of receivers to receive the message </param>
    public static void SendMessage(Message cMessage, List<UnityEngine.Transform> lstReceivers)
    {
        // Each listed receiver gets the message in list order, with no component or area check. An
        // empty list only resets the message.
        cMessage.ResetMessage();

        for(int i = 0; i < lstReceivers.Count; i++)
        {
            HandleMessage(cMessage, lstReceivers[i]);
        }
    }

    /// <summary>
    /// Sends message to closest ScriptedObject with the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    public static void SendMessageToClosest(Message cMessage)
    {
        // RangeType is ignored here: the nearest qualifying candidate anywhere in the scene is
        // chosen.
        cMessage.ResetMessage();

        List<UnityEngine.Transform> lstComponentGameObjects = new List<UnityEngine.Transform>();
        for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
        {
            for(int j = 0; j < cMessage.SendToComponents.Count; j++)
            {
                if(ScriptedObject.ScriptedObjects[i].GetComponent(cMessage.SendToComponents[j]) != null && ScriptedObject.ScriptedObjects[i].transform != cMessage.Sender)
                {
                    lstComponentGameObjects.Add(ScriptedObject.ScriptedObjects[i].transform);
                    break;
                }
            }
        }

        // With no candidates, nothing is sent.
        if(lstComponentGameObjects.Count > 0)
        {
            UnityEngine.Transform tBestReceiver = null;
            // Null until the first candidate is measured, which lets the first candidate become
            // the best without a sentinel distance.
            float? fClosestDist = null;

            for(int i = 0; i < lstComponentGameObjects.Count; i++)
            {
                // This inner loop measures the same distance once per listed component type, so
                // the choice equals that of a single pass.
                for(int j = 0; j < cMessage.SendToComponents.Count; j++)
                {
                    // Squared distance keeps the same ordering as real distance. The strict <
                    // keeps the earlier candidate on ties: squared distances 9, 4, 4 pick the
                    // second object.
                    float fDist = (lstComponentGameObjects[i].position - cMessage.Sender.position).sqrMagnitude;
                    if(fClosestDist == null)
                    {
                        fClosestDist = fDist;
                        tBestReceiver = lstComponentGameObjects[i];
                    }
                    else if(fClosestDist != null && fDist < fClosestDist)
                    {
                        fClosestDist = fDist;
                        tBestReceiver = lstComponentGameObjects[i];
                    }
                }
            }

            if(tBestReceiver != null)
            {
                HandleMessage(cMessage, tBestReceiver);
            }
        }
    }

    /// <summary>
    /// Sends message to closest ScriptedObject within range, OOBB, Sphere, on screen with the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    public static void SendMessageToClosestWithinRange(Message cMessage)
    {
        // Filters by area first, then picks the nearest of the candidates left. Unlike
        // SendMessage, there is no RangeTypes.None case, so a message with that range type reaches
        // nobody.
        cMessage.ResetMessage();

        List<UnityEngine.Transform> lstComponentGameObjects = new List<UnityEngine.Transform>();
        for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
        {
            for(int j = 0; j < cMessage.SendToComponents.Count; j++)
            {
                if(ScriptedObject.ScriptedObjects[i].GetComponent(cMessage.SendToComponents[j]) != null && ScriptedObject.ScriptedObjects[i].transform != cMessage.Sender)
                {
                    lstComponentGameObjects.Add(ScriptedObject.ScriptedObjects[i].transform);
                    break;
                }
            }
        }

        List<UnityEngine.Transform> lstObjectsInRange = new List<UnityEngine.Transform>();
        for(int i = 0; i < lstComponentGameObjects.Count; i++)
        {
            switch(cMessage.RangeType)
            {
                case Message.RangeTypes.Range:
                    // Inclusive here: with Range 5, an object exactly 5 units away counts.
                    if((lstComponentGameObjects[i].position - cMessage.Sender.position).sqrMagnitude <= cMessage.Range * cMessage.Range)
                    {
                        lstObjectsInRange.Add(lstComponentGameObjects[i]);
                    }
                    break;
                case Message.RangeTypes.OOBB:
			        if(cMessage.OOBB.Contains(lstComponentGameObjects[i].position))
			        {
				        lstObjectsInRange.Add(lstComponentGameObjects[i]);
			        }
			        break;
		        case Message.RangeTypes.Sphere:
			        if(cMessage.Sphere.Contains(lstComponentGameObjects[i].position))
			        {
				        lstObjectsInRange.Add(lstComponentGameObjects[i]);
			        }
			        break;
                case Message.RangeTypes.Screen:
				    UnityEngine.Vector3 vecPos = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(lstComponentGameObjects[i].position);
				    if(vecPos.x >= 0.0f && vecPos.x <= 1.0f && vecPos.y >= 0.0f && vecPos.y <= 1.0f)
				    {
					    lstObjectsInRange.Add(lstComponentGameObjects[i]);
				    }
				    break;
                default:
                    break;
            }
        }
        
        // If no candidate passed the area test, nothing is sent.
        if(lstObjectsInRange.Count > 0)
        {
            UnityEngine.Transform tBestReceiver = null;
            float? fClosestDist = null;

            for(int i = 0; i < lstObjectsInRange.Count; i++)
            {
                // Uses true distance rather than squared, which picks the same winner. Candidates
                // 3 and 4 units away give 3, so the first one receives the message; on a tie the
                // earlier one wins.
                float fDist = (lstObjectsInRange[i].position - cMessage.Sender.position).magnitude;
                if(fClosestDist == null)
                {
                    fClosestDist = fDist;
                    tBestReceiver = lstObjectsInRange[i];
                }
                else if(fClosestDist != null && fDist < fClosestDist)
                {
                    fClosestDist = fDist;
                    tBestReceiver = lstObjectsInRange[i];
                }
        
            }

            if(tBestReceiver != null)
            {
                HandleMessage(cMessage, tBestReceiver);
            }
        }
    }

    /// <summary>
    /// Sends message to closest ScriptedObject on same path within range with the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    /// <param name="cBezierSplineGOController"> Path of the sender </param>
    public static void SendMessageToClosestOnBezierSpline(Message cMessage, BezierSplineGOController cBezierSplineGOController)
    {
        // Ignores RangeType and world distance. Only candidates whose BezierSplineGOController
        // reports the same BezierSplineGO as the given controller compete, ranked by how far apart
        // they sit along it. The given controller must not be null.
        cMessage.ResetMessage();

        List<UnityEngine.Transform> lstComponentGameObjects = new List<UnityEngine.Transform>();
        for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
        {
            for(int j = 0; j < cMessage.SendToComponents.Count; j++)
            {
                if(ScriptedObject.ScriptedObjects[i].GetComponent(cMessage.SendToComponents[j]) != null && ScriptedObject.ScriptedObjects[i].transform != cMessage.Sender)
                {
                    lstComponentGameObjects.Add(ScriptedObject.ScriptedObjects[i].transform);
                    break;
                }
            }
        }

        if(lstComponentGameObjects.Count > 0)
        {
            UnityEngine.Transform tBestReceiver = null;
            float? fClosestDist = null;

            for(int i = 0; i < lstComponentGameObjects.Count; i++)
            {
                // Candidates without a BezierSplineGOController are skipped, even though they
                // passed the component filter.
                BezierSplineGOController cBSGOController = lstComponentGameObjects[i].GetComponent<BezierSplineGOController>();
                if(cBSGOController != null)
                {
                    if(cBSGOController.BezierSplineGO == cBezierSplineGOController.BezierSplineGO)
                    {
                        // Distance along the path is the gap in DistanceFromStart. With the sender
                        // at 10, candidates at 4 and 13 give 6 and 3, so the one at 13 is chosen.
                        float fDist = UnityEngine.Mathf.Abs(cBSGOController.m_position.DistanceFromStart - cBezierSplineGOController.m_position.DistanceFromStart);
                        if(fClosestDist == null)
                        {
                            fClosestDist = fDist;
                            tBestReceiver = lstComponentGameObjects[i];
                        }
                        else if(fClosestDist != null && fDist < fClosestDist)
                        {
                            fClosestDist = fDist;
                            tBestReceiver = lstComponentGameObjects[i];
                        }
                    }
                }
            }

            // If no candidate shares the spline, nothing is sent.
            if(tBestReceiver != null)
            {
                HandleMessage(cMessage, tBestReceiver);
            }
        }
    }

    /// <summary>
    /// Sends message to closest ScriptedObject on same path within range, OOBB, Sphere or on screen with the correct script properties.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    /// <param name="cBezierSplineGOController"> Path of the sender </param>
    public static void SendMessageToClosestOnBezierSplineWithinRange(Message cMessage, BezierSplineGOController cBezierSplineGOController)
    {
        cMessage.ResetMessage();

        List<UnityEngine.Transform> lstComponentGameObjects = new List<UnityEngine.Transform>();
        for(int i = 0; i < ScriptedObject.ScriptedObjects.Count; i++)
        {
            for(int j = 0; j < cMessage.SendToComponents.Count; j++)
            {
                if(ScriptedObject.ScriptedObjects[i].GetComponent(cMessage.SendToComponents[j]) != null && ScriptedObject.ScriptedObjects[i].transform != cMessage.Sender)
                {
                    lstComponentGameObjects.Add(ScriptedObject.ScriptedObjects[i].transform);
                    break;
                }
            }
        }

        if(lstComponentGameObjects.Count > 0)
        {
            List<UnityEngine.Transform> lstObjectsInRange = new List<UnityEngine.Transform>();
            for(int i = 0; i < lstComponentGameObjects.Count; i++)
            {
                // The switch has no None or default case, so a message of any other range type
                // leaves the list empty and nothing is sent.
                switch(cMessage.RangeType)
                {
                    // Range is measured along the spline, not in world space, and only candidates
                    // on the same spline count. With Range 5 and the sender at 10, a candidate at
                    // 13 (gap 3) is admitted but one at 4 (gap 6) is not.
                    case Message.RangeTypes.Range:
                        BezierSplineGOController cBSGOController = lstComponentGameObjects[i].GetComponent<BezierSplineGOController>();
                        if((cBSGOController != null) &&
                           (cBSGOController.BezierSplineGO == cBezierSplineGOController.BezierSplineGO) &&
                           (UnityEngine.Mathf.Abs(cBezierSplineGOController.m_position.DistanceFromStart - cBSGOController.m_position.DistanceFromStart) <= cMessage.Range))
                        {
                            lstObjectsInRange.Add(lstComponentGameObjects[i]);
                        }
                        break;
                    // OOBB, Sphere and Screen test world position only; spline membership is
                    // checked later, in the selection loop.
                    case Message.RangeTypes.OOBB:
			            if(cMessage.OOBB.Contains(lstComponentGameObjects[i].position))
			            {
				            lstObjectsInRange.Add(lstComponentGameObjects[i]);
			            }
			            break;
		            case Message.RangeTypes.Sphere:
			            if(cMessage.Sphere.Contains(lstComponentGameObjects[i].position))
			            {
				            lstObjectsInRange.Add(lstComponentGameObjects[i]);
			            }
			            break;
                    case Message.RangeTypes.Screen:
					    UnityEngine.Vector3 vecPos = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(lstComponentGameObjects[i].position);
					    if(vecPos.x >= 0.0f && vecPos.x <= 1.0f && vecPos.y >= 0.0f && vecPos.y <= 1.0f)
					    {
						    lstObjectsInRange.Add(lstComponentGameObjects[i]);
					    }
					    break;
                }
            }

            UnityEngine.Transform tBestReceiver = null;
            float? fClosestDist = null;

            // Picks the smallest DistanceFromStart gap among filtered candidates on the sender's
            // spline. Candidates admitted by OOBB, Sphere or Screen drop out here if they lack a
            // controller or sit on another spline.
            for(int i = 0; i < lstObjectsInRange.Count; i++)
            {
                BezierSplineGOController cBSGOController = lstObjectsInRange[i].GetComponent<BezierSplineGOController>();
                if(cBSGOController != null)
                {
                    if(cBSGOController.BezierSplineGO == cBezierSplineGOController.BezierSplineGO)
                    {
                        float fDist = UnityEngine.Mathf.Abs(cBSGOController.m_position.DistanceFromStart - cBezierSplineGOController.m_position.DistanceFromStart);
                        if(fClosestDist == null)
                        {
                            fClosestDist = fDist;
                            tBestReceiver = lstObjectsInRange[i];
                        }
                        else if(fClosestDist != null && fDist < fClosestDist)
                        {
                            fClosestDist = fDist;
                            tBestReceiver = lstObjectsInRange[i];
                        }
                    }
                }
            }

            if(tBestReceiver != null)
            {
                HandleMessage(cMessage, tBestReceiver);
            }
        }
    }

    /// <summary>
    /// Sends message to receiver.
    /// </summary>
    /// <param name="cMessage"> Message to send. </param>
    /// <param name="cReceiver"> Receiver to recieve the message. </param>
    private  static void HandleMessage(Message cMessage, UnityEngine.Transform cReceiver)
    {
		// Dispatches on the base message category, and each case casts to the matching subclass.
		// The cast holds because every subclass constructor shown passes its own category to Init;
		// a mismatched pairing would throw InvalidCastException.
		switch(cMessage.Type)
		{
			case Message.Types.GamespeakInterface:
		    {
			    GamespeakMessage cGamespeakMessage = (GamespeakMessage)cMessage;
                // Unity's SendMessage calls every method with the category's name, e.g.
                // "GamespeakInterface", on the components of the receiver's GameObject, passing
                // the subclass instance. DontRequireReceiver makes a receiver without such a
                // method ignore the call instead of logging an error.
                cReceiver.SendMessage(Message.Types.GamespeakInterface.ToString(), cGamespeakMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
			break;
            case Message.Types.TakeDamageInterface:
            {
                TakeDamageMessage cTakeDamageMessage = (TakeDamageMessage)cMessage;
                cReceiver.SendMessage(Message.Types.TakeDamageInterface.ToString(), cTakeDamageMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.NoiseInterface:
            {
                NoiseMessage cNoiseMessage = (NoiseMessage)cMessage;
                cReceiver.SendMessage(Message.Types.NoiseInterface.ToString(), cNoiseMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.FoundInterface:
            {
                FoundMessage cFoundMessage = (FoundMessage)cMessage;
                cReceiver.SendMessage(Message.Types.FoundInterface.ToString(), cFoundMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.SligInterface:
            {
                SligMessage cSligMessage = (SligMessage)cMessage;
                cReceiver.SendMessage(Message.Types.SligInterface.ToString(), cSligMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.MudokonSlaveInterface:
            {
                MudokonSlaveMessage cMudokonSlaveMessage = (MudokonSlaveMessage)cMessage;
                cReceiver.SendMessage(Message.Types.MudokonSlaveInterface.ToString(), cMudokonSlaveMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.PortalInterface:
            {
                PortalMessage cPortalMessage = (PortalMessage)cMessage;
                cReceiver.SendMessage(Message.Types.PortalInterface.ToString(), cPortalMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.AbeInterface:
            {
                AbeMessage cAbeMessage = (AbeMessage)cMessage;
                cReceiver.SendMessage(Message.Types.AbeInterface.ToString(), cAbeMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.ScrabInterface:
            {
                ScrabMessage cScrabMessage = (ScrabMessage)cMessage;
                cReceiver.SendMessage(Message.Types.ScrabInterface.ToString(), cScrabMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
            break;
            case Message.Types.ElevatorInterface:
            {
                ElevatorMessage cElevatorMessage = (ElevatorMessage)cMessage;
                cReceiver.SendMessage(Message.Types.ElevatorInterface.ToString(), cElevatorMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }		
            break;
            case Message.Types.ElumInterface:
            {
                ElumMessage cElumMessage = (ElumMessage)cMessage;
                cReceiver.SendMessage(Message.Types.ElumInterface.ToString(), cElumMessage, UnityEngine.SendMessageOptions.DontRequireReceiver);
            }		
            break;
			// Categories without a case are not delivered.
			default:
			break;
        }
    }
}
