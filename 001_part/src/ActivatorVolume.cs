/*
 * Each frame, checks every character in Character.m_lstCharacter against this collider's bounds
 * and sends TriggerEnter or TriggerExit to a ScriptedEvent on the same object, if there is one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivatorVolume : ScriptedObject
{
	/// <summary>
	/// Characters currently overlapping; this membership makes each enter and exit fire once per
	/// transition, not every frame.
	/// </summary>
	List<Character> m_lstCharactersInsideVolume = new List<Character>();
	
	void Update()
	{
		for(int i = 0 ; i < Character.m_lstCharacter.Count ; ++i)
		{
			// Both bounds are world-space axis-aligned boxes, so a rotated collider counts as its
			// enclosing box.
			if ( this.collider.bounds.Intersects(Character.m_lstCharacter[i].CharacterController.bounds) )
			{
				if ( m_lstCharactersInsideVolume.Contains(Character.m_lstCharacter[i]) == false )
				{
					//register target
					m_lstCharactersInsideVolume.Add(Character.m_lstCharacter[i]);
					
					//raise trigger enter event
					ScriptedEvent	sevent	=	GetComponent<ScriptedEvent>();
					// Without a ScriptedEvent the character is still tracked; only the event is
					// skipped.
					if ( sevent != null )
					{
						ScriptedEvent.ScriptedEventMask	mask	=	sevent.CreateTriggerMask(Character.m_lstCharacter[i].gameObject);
						sevent.Input(ScriptedEvent.ScriptedEventMethod.TriggerEnter, mask);
					}
				}
			}
			else
			{
				if ( m_lstCharactersInsideVolume.Contains(Character.m_lstCharacter[i]) == true )
				{
					m_lstCharactersInsideVolume.Remove(Character.m_lstCharacter[i]);
					
					//raise trigger exit event
					ScriptedEvent	sevent	=	GetComponent<ScriptedEvent>();
					if ( sevent != null )
					{
						ScriptedEvent.ScriptedEventMask	mask	=	sevent.CreateTriggerMask(Character.m_lstCharacter[i].gameObject);
						sevent.Input(ScriptedEvent.ScriptedEventMethod.TriggerExit, mask);
					}
				}
			}
		}
	}
}
