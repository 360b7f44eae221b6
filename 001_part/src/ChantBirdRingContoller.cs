/*
 * Keeps a ring of ChantBird objects orbiting near a character's chest. CreateRing spawns one bird
 * per 20 health, with a minimum of one. It starts the ring at the chest with radius zero and flags
 * a transition. Update then lerps the ring's position out to the idle position and its radius out
 * to the idle radius, and spins the birds every frame while active. EndRing runs the same
 * transition in reverse, and when that finishes Update calls DestroyRing. Start must run before
 * CreateRing because it records the chest offset and the idle radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChantBirdRingContoller : MonoBehaviour
{
	public float m_radius = 0.75f;
	public float m_speed = 3.0f;


	public int m_numSineWaves = 1;

	public float m_heightVariance = 0.3f;


	public Character m_cCharacter;

	public List<ChantBird> m_birds = new List<ChantBird>();

	public int m_numBirds;
	public float m_spinAngle;

	public Vector3 m_localPosition;
	public Vector3 m_idlePosition;
	public float m_idleRadius;
	public float m_timerForTransition;
	public float m_timeForTransition = 1.0f;
	public float m_numBirdsAngle;
	public bool m_isActive = false;
	public bool m_isEnding = false;
	public bool m_isTransitioning = false;

	// Use this for initialization
	void Start () 
	{
		// Offset from the chest at startup; CreateRing adds it back to the chest's current
		// position to get the idle position.
		m_localPosition = transform.position - m_cCharacter.m_Chest.position;
		m_idleRadius = m_radius;
	}


	
	// Update is called once per frame
	void Update () 
	{
		if(m_isActive)
		{
			if(m_isTransitioning)
			{
				m_timerForTransition += Time.deltaTime;
				// Clamping snaps the last frame to the end point; with m_timeForTransition 1.0 and
				// a timer of 0.25, the ring is a quarter of the way there.
				float lerpperc = Mathf.Clamp01(m_timerForTransition / m_timeForTransition);
				if(m_isEnding)
				{
					transform.position = Vector3.Lerp(m_idlePosition, m_cCharacter.m_Chest.position, lerpperc);
					m_radius = Mathf.Lerp(m_idleRadius, 0.0f, lerpperc);
				}
				else
				{
					transform.position = Vector3.Lerp(m_cCharacter.m_Chest.position, m_idlePosition, lerpperc);
					m_radius = Mathf.Lerp(0.0f, m_idleRadius, lerpperc);
				}
					
				
				// The strict comparison means completion is handled a frame after the lerp has
				// already reached 1.
				if(m_timerForTransition > m_timeForTransition)
				{
					m_timerForTransition = 0.0f;
					m_isTransitioning = false;
					if(m_isEnding)
					{
						// m_isActive stays true until this point, so the birds keep spinning while
						// the ring collapses.
						DestroyRing();
					}
				}
			}

			m_spinAngle += m_speed * Time.deltaTime;
			// Wrap at 4π, which is a whole number of turns.
			if(m_spinAngle > Mathf.PI * 4)
			{
				m_spinAngle -= Mathf.PI * 4;
			}

			for(int i = 0; i < m_birds.Count; i++)
			{
				//offset angle by the amount of birds to get even spacing
				float angle = m_spinAngle + Mathf.PI / (m_numBirdsAngle * 2.0f) * i;
				// Spacing is 2π / m_numBirds per bird. For 3 birds the angles are 0, 2π/3 and 4π/3,
				// so the birds end up evenly spaced.
				m_birds[i].transform.localPosition = new Vector3(m_radius * Mathf.Sin(angle), 0.0f, m_radius * Mathf.Cos(angle));

			}
		}
	}


	public void CreateRing()
	{
		if(!m_isActive)
		{
			int birdsHealth = m_cCharacter.m_nHealth;
			// Clamping means at least one bird spawns; health 75 gives 75 / 20 = 3 birds by
			// integer division.
			if(birdsHealth < 20)
				birdsHealth = 20;

			m_numBirds = birdsHealth / 20;
			for(int i = 0; i < m_numBirds; i++)
			{
				GameObject obj = Instantiate(GameSettings.savableChantBirdPrefab, transform.position, Quaternion.identity) as GameObject;
				ChantBird cb = obj.GetComponentInChildren<ChantBird>();
				cb.m_savable.ID = Savable.generateNewSaveID();
				cb.GoToState(JAWStateMachine.SMStates.ChantBirdCircling);
				// Only the bird's parent object goes under the ring, so Update's localPosition is
				// relative to that parent.
				cb.transform.parent.parent = transform;
				m_birds.Add(cb);
			}


			// Update doubles this value and divides π by it to space the birds.
			m_numBirdsAngle = m_numBirds / 4.0f;
			m_spinAngle = 0.0f;
			m_isActive = true;
			m_idlePosition = m_cCharacter.m_Chest.position + m_localPosition;
			transform.position = m_cCharacter.m_Chest.position;
			m_radius = 0.0f;

			m_isTransitioning = true;
		}
	}

	public void EndRing()
	{
		if(m_isActive)
		{
			// The ring isn't destroyed here; Update does that when the reverse transition ends.
			m_isEnding = true;
			m_isTransitioning = true;
		}
	}

	private void DestroyRing()
	{
		if(m_isActive)
		{


			for(int i = 0; i < m_birds.Count; i++)
			{
				Destroy(m_birds[i].gameObject);
			}
			
			m_birds.Clear();
			m_isEnding = false;
			m_isActive = false;
		}
	}


	public void AddBird(int nHealth)
	{
		//Only objects that are active can have new birds added
		if(m_numBirds < 5 && m_isActive)
		{
			
			// Adding the difference sets m_numBirds to nHealth / 20, so health 80 gives 4; the
			// check below caps it at 5.
			m_numBirds += nHealth / 20 - m_numBirds;
			if(m_numBirds >= 5)
			{
				m_numBirds = 5;
			}
			
			GameObject obj = Instantiate(GameSettings.chantBirdPrefab, transform.position, Quaternion.identity) as GameObject;
			ChantBird cb = obj.GetComponentInChildren<ChantBird>();
			cb.GoToState(JAWStateMachine.SMStates.ChantBirdCircling);
			cb.transform.parent.parent = transform;
			m_birds.Add(cb);
			// Spacing follows m_numBirds, while Update positions every entry in m_birds.
			m_numBirdsAngle = m_numBirds / 4.0f;
		}
	}

	public void SetBirdParentToController()
	{
		for(int i = 0; i < m_birds.Count; i++)
		{
			// Each bird's parent object moves back under the ring and snaps to its position.
			m_birds[i].transform.parent.parent = this.transform;
			m_birds[i].transform.parent.transform.position = transform.position;
		}
	}

}
