/*
 * Drives a Shrykull lightning effect. On Start it builds internal arcs that flicker over its own
 * surface and external arcs that reach out to random surfaces or nearby Zappables, and both kinds
 * are re-aimed whenever an arc stops rendering. StartZapTimer starts the buildup countdown. When
 * the timer expires, Update calls CreateZap, which queues zappable creatures and mines within
 * zapRange, nearest first, and creates the big zap arcs. From then on, every m_zapDelays seconds
 * Update dequeues up to m_nBigZapsPerAttack targets, sends each a Shrykull damage message and aims
 * a big arc at it. LateUpdate holds world rotation at m_quatInitialRotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Shrykull : MonoBehaviour
{
    
    /// <summary>
    /// Seconds between volleys of big zaps, counted in m_zapTime once big arcs exist.
    /// </summary>
    public float m_zapDelays =0;
    /// <summary>
    /// Set true when a volley finds the queue empty and false when one fires.
    /// </summary>
    public bool m_hasFinished = false;

    /// <summary>
    /// Read only when Start builds the internal arcs, so later changes take effect only if the arcs
    /// are rebuilt.
    /// </summary>
    [SerializeField] private int m_internalCount = 7;
    public int internalCount
    {
        get { return m_internalCount; }
        set { m_internalCount = value; }
    }
    
    [SerializeField] private int m_externalCount = 3;
    public int externalCount
    {
        get { return m_externalCount; }
        set { m_externalCount = value; }
    }

    /// <summary>
    /// Used as the timer length in StartZapTimer and as the span over which arc reach and drift
    /// ramp up.
    /// </summary>
    [SerializeField]  private float m_buildupDuration = 4; 
    public float buildupDuration
    {
        get { return m_buildupDuration; }
        set { m_buildupDuration = value; }
    }   

    /// <summary>
    /// Radius for big zap targets, compared with squared distances. It also scales how far external
    /// arcs may reach.
    /// </summary>
    [SerializeField]  private float m_zapRange = 6;
    public float zapRange
    {
        get { return m_zapRange; }
        set { m_zapRange = value; }
    }

    //Zap chances for a zappable being struck
    public float m_fHitZappableWeight = 0;
    /// <summary>
    /// Radius around the Shrykull in which Zappables qualify as external arc targets.
    /// m_fHitZappableWeight is the chance, from 0 to 1, that an arc picks one of them over a random
    /// surface.
    /// </summary>
    public float m_fZappableArcRange = 0;

    /// <summary>
    /// Inspector-set parameters that CreateInternalArc and CreateExternalArc copy onto each new
    /// arc.
    /// </summary>
    [Serializable]
    public class ShrykullLightningSettings
    {
        public Color m_colColour = new Color();
        public int m_nStrokeCount = 0;
        public float m_fStrokeDuration = 0;
        public float m_fBranching = 0;
        public float m_fJagged = 0;
        public float m_fWidth = 0;
        public int m_nDetailLevel = 0;
        public bool m_bDynamic = false;
    }

    /// <summary>
    /// Started by StartZapTimer. Update reacts once to each expiry and resets the timer.
    /// </summary>
    public Timer m_timer = TimerManager.GetTimer(false);
    public GameObject m_cZapImpactPrefab = null;
    public ShrykullLightningSettings m_cInternalArcSettings = new ShrykullLightningSettings();
    public ShrykullLightningSettings m_cExternalArcSettings = new ShrykullLightningSettings();

    LightningArc[] m_internalArcs;
    LightningArc[] m_externalArcs;
    /// <summary>
    /// Big arcs added by CreateZap. A non-empty list switches Update into its targeting and volley
    /// logic.
    /// </summary>
    private List<LightningArc> m_lstZapArcs = new List<LightningArc>();

    /// <summary>
    /// Becomes true the first time any target is found in range. It is never cleared here.
    /// </summary>
    public bool m_hasZapped = false;
    public Color m_cBigZapColour = new Color();
    public float m_fBigZapDuration = 0;
    public float m_shrykullTime = 0;
    public float m_zapTime = 0;

    public Queue<Zappable> m_zapTargets = new Queue<Zappable>();
    public int m_nBigZapsPerAttack = 3;

    // Invariant whatever happens to the parent
	public Quaternion m_quatInitialRotation = Quaternion.identity;

	public bool m_timerCountingDown = false;

    /// <summary>
    /// True from creation until a volley finds no targets, because m_hasFinished starts false. It
    /// stays true while targets are queued or the countdown runs.
    /// </summary>
    public bool m_zapping
    { 
        get { return this.m_zapTargets.Count > 0 || this.m_timerCountingDown || this.m_hasFinished == false; }
    }

    public void CreateZap()
    {
        this.m_timerCountingDown = false;

        if (this != null)
        {
            // External arcs are destroyed and not rebuilt, so ambient outward arcs stop once the
            // big zap begins.
            DestroyExternalArcs();

            this.FindZappableObjects();

            // Only the first Slig in the queue plays the response line.
            foreach (Zappable lZappables in this.m_zapTargets)
            {
                Slig lSlig = lZappables.GetComponent<Slig>();

                if (lSlig != null)
                {
                    AkSoundEngine.PostEvent("Play_vox_slig_shykrull_response", lSlig.gameObject);
                    break;
                }
            }

            // The big arcs start with no target. Update assigns one per volley, by index.
            for (int i = 0; i < m_nBigZapsPerAttack; i++)
            {
                GameObject lArcObject = new GameObject("Zap Arc");
                lArcObject.transform.parent = this.transform;
                lArcObject.transform.localPosition = Vector3.zero;
                LightningArc lArc = lArcObject.AddComponent<LightningArc>();
                lArc.color = m_cBigZapColour;
                lArc.strokeCount = 1;
                lArc.strokeDuration = this.m_fBigZapDuration;
                lArc.branching = 0f;
                lArc.jagged = 0.4f;
                lArc.width = 0.08f;
                lArc.detailLevel = 7;
                lArc.dynamic = true;
                lArc.expansionVelocity = Vector3.up * 1.0f;

                m_lstZapArcs.Add(lArc);
            }

            App.camera.TriggerExposureEffect(1, "Exposure Layer 1.Shrykull_exposure", true);
            AkSoundEngine.PostEvent("Play_shrykrull_lightning_big",this.gameObject);
        }
    }

	private LightningArc CreateInternalArc(int index)
	{
		GameObject lArcObject = new GameObject("Internal Arc " + index.ToString());
		lArcObject.transform.parent = this.transform;
		lArcObject.transform.localPosition = Vector3.zero;
		LightningArc lArc = lArcObject.AddComponent<LightningArc>();

		GameObject lTargetObject = new GameObject("Internal Target " + index.ToString());
		lArc.target = lTargetObject.transform;
		lArc.target.parent = this.transform;
		lArc.target.localPosition = Vector3.zero;

		lArc.color = this.m_cInternalArcSettings.m_colColour;
		lArc.strokeCount = this.m_cInternalArcSettings.m_nStrokeCount;
		// Adds up to 0.2 s of random extra duration so the arcs do not all expire on the same
		// frame.
		lArc.strokeDuration = this.m_cInternalArcSettings.m_fStrokeDuration + UnityEngine.Random.value * 0.2f;
		lArc.branching = this.m_cInternalArcSettings.m_fBranching;
		lArc.jagged = this.m_cInternalArcSettings.m_fJagged;
		lArc.width = this.m_cInternalArcSettings.m_fWidth;
		lArc.detailLevel = this.m_cInternalArcSettings.m_nDetailLevel;
		lArc.dynamic = this.m_cInternalArcSettings.m_bDynamic;

		return lArc;
	}

	private void CreateInternalArcs()
	{
		// Sized from internalCount at call time. DestroyInternalArcs walks the stored array
		// length, not the property.
		m_internalArcs = new LightningArc[internalCount];
		for (int i = 0; i < internalCount; i++)
		{
			m_internalArcs[i] = CreateInternalArc(i);
			ResetInternalArc(m_internalArcs[i]);
		}
	}

	private void DestroyInternalArcs()
	{
		// Targets are destroyed separately from the arc objects. For internal arcs both are
		// children of this object.
		if (m_internalArcs != null)
		{
			for (int n = 0; n < m_internalArcs.Length; n++)
			{
				if (m_internalArcs[n].target != null)
				{
					GameObject.Destroy(m_internalArcs[n].target.gameObject);
				}
				GameObject.Destroy(m_internalArcs[n].gameObject);
			}

			this.m_internalArcs = null;
		}
	}



	private Vector3 GetInternalSurfacePoint()
	{
		// Starts 1.3 units out in a random direction and casts back toward the centre over 1.3
		// units. A hit is pulled 0.26 units (0.2 of the offset) further inward. A miss returns the
		// centre itself. Any collider can be hit.
		Vector3 lDirection = UnityEngine.Random.onUnitSphere * 1.3f;
		RaycastHit lHit;
		if (Physics.Raycast(this.transform.position + lDirection, -lDirection, out lHit, 1.3f))
		{
			return lHit.point - lDirection * 0.2f;
		}

		return this.transform.position;
	}

	private void ResetInternalArc(LightningArc arc)
	{
		arc.transform.position = GetInternalSurfacePoint();
		arc.target.position = GetInternalSurfacePoint();
		float lRandomRotation = UnityEngine.Random.value * 2f * Mathf.PI;

		// Ties the sideways drift speed to buildup progress through Interpolation.Linear of
		// m_shrykullTime against buildupDuration, times 2.5. The drift direction is a random
		// heading in the horizontal plane.
		float lRamp = 2.5f * Interpolation.Linear(this.m_shrykullTime, this.buildupDuration);
		arc.expansionVelocity = new Vector3(Mathf.Sin(lRandomRotation), 0f, Mathf.Cos(lRandomRotation)) * lRamp;
		arc.Reset();
	}

	private LightningArc CreateExternalArc(int index)
	{
		GameObject lArcObject = new GameObject("External Arc " + index.ToString());
		lArcObject.transform.parent = this.transform;
		lArcObject.transform.localPosition = Vector3.zero;
		LightningArc lArc = lArcObject.AddComponent<LightningArc>();

		// The target is left unparented at world level, so it stays where it is aimed even though
		// the Shrykull is rotated every frame.
		GameObject lTargetObject = new GameObject("Shrykull External Target");
		lArc.target = lTargetObject.transform;
		lArc.target.position = this.transform.position;

		lArc.color = this.m_cExternalArcSettings.m_colColour;
		lArc.strokeCount = this.m_cExternalArcSettings.m_nStrokeCount;
		lArc.strokeDuration = this.m_cExternalArcSettings.m_fStrokeDuration + UnityEngine.Random.value * 0.1f;
		lArc.branching = this.m_cExternalArcSettings.m_fBranching;
		lArc.jagged = this.m_cExternalArcSettings.m_fJagged;
		lArc.width = this.m_cExternalArcSettings.m_fWidth;
		lArc.detailLevel = this.m_cExternalArcSettings.m_nDetailLevel;
		lArc.dynamic = this.m_cExternalArcSettings.m_bDynamic;
		lArc.expansionVelocity = Vector3.up * 0.4f;

		return lArc;
	}

	private void CreateExternalArcs()
	{
		m_externalArcs = new LightningArc[externalCount];
		for (int i = 0; i < externalCount; i++)
		{
			m_externalArcs[i] = CreateExternalArc(i);
			ResetExternalArc(m_externalArcs[i]);
		}
	}

	private void DestroyExternalArcs()
	{
		if (m_externalArcs != null)
		{
			for (int n = 0; n < m_externalArcs.Length; n++)
			{
				if (m_externalArcs[n].target != null)
				{
					GameObject.Destroy(m_externalArcs[n].target.gameObject);
				}
				GameObject.Destroy(m_externalArcs[n].gameObject);
			}

			this.m_externalArcs = null;
		}
	}

	private void ResetExternalArc(LightningArc arc)
	{
		// Ray length is 1 unit plus zapRange times the buildup fraction. With zapRange 6 and a
		// fraction of 0.5 this gives 4 units.
		float distance = 1f + zapRange * Interpolation.Linear(this.m_shrykullTime, this.buildupDuration);

		List<Zappable> lstZappablesInRange = new List<Zappable>();
		for (int lZappablesCount = 0; lZappablesCount < Zappable.m_lstSceneZappables.Count; lZappablesCount++)
		{
			// Skips inactive Zappables and Abe.
			if (!Zappable.m_lstSceneZappables[lZappablesCount].gameObject.activeSelf || Zappable.m_lstSceneZappables[lZappablesCount].GetComponent<Abe>())
			{
				continue;
			}

			float lMagnitude = (Zappable.m_lstSceneZappables[lZappablesCount].transform.position - this.transform.position).magnitude;
			if (lMagnitude < this.m_fZappableArcRange)
			{
				lstZappablesInRange.Add(Zappable.m_lstSceneZappables[lZappablesCount]);
			}
		}

		// Falls back to a surface strike when no Zappable is in range or a random roll exceeds the
		// weight. A weight of 0 sends almost every arc to a surface.
		if (lstZappablesInRange.Count == 0 || UnityEngine.Random.value > this.m_fHitZappableWeight)
		{
			int count = 0;
			// Tries up to 10 random rays. If all miss, the arc keeps its old target and is not
			// Reset, so it is retried on a later frame.
			while (count < 10)
			{
				RaycastHit hit;
				if ((distance > 0f) && Physics.Raycast(arc.transform.position, UnityEngine.Random.onUnitSphere, out hit, distance))
				{
					arc.target.position = hit.point;
					arc.Reset();

					Vector3 lNormal = arc.target.position - this.transform.position;
					// The impact effect is placed 0.1 units back toward the Shrykull from the hit
					// point.
					Vector3 lPosition = arc.target.position - lNormal.normalized * 0.1f;

					GameObject.Instantiate(this.m_cZapImpactPrefab, lPosition, Quaternion.identity);
					// Detaches the target so it stays at the hit point.
					arc.target.parent = null;
					break;
				}
				count++;
			}
		}
		else if (lstZappablesInRange.Count > 0)
		{
			// Candidate i is taken when a fresh random value is at most (i+1)/n, so the last
			// candidate is always taken if reached. With 3 candidates the chances come out as 1/3,
			// 4/9 and 2/9.
			float lEvenWeighting = 1.0f / lstZappablesInRange.Count;
			float lRandomWeightingReducer = lEvenWeighting;

			for (int lZappablesCount = 0; lZappablesCount < lstZappablesInRange.Count; lZappablesCount++)
			{
				if (UnityEngine.Random.value <= lRandomWeightingReducer)
				{
					Transform lZappableParentTransform;

					if (lstZappablesInRange[lZappablesCount].m_cShrykullLighteningParent != null)
					{
						arc.target.position = lstZappablesInRange[lZappablesCount].m_cShrykullLighteningParent.position;
						lZappableParentTransform = lstZappablesInRange[lZappablesCount].m_cShrykullLighteningParent;
					}
					else
					{
						arc.target.position = lstZappablesInRange[lZappablesCount].transform.position;
						lZappableParentTransform = lstZappablesInRange[lZappablesCount].transform;
					}
					
					arc.Reset();

					Vector3 lNormal = arc.target.position - this.transform.position;
					Vector3 lPosition = arc.target.position - lNormal.normalized * lstZappablesInRange[lZappablesCount].m_fShrykullImpactEffectOffset;

					// The impact effect and arc target are parented to the zappable, or to its
					// lightning parent, so they follow it as it moves.
					Transform lImpactParent = (GameObject.Instantiate(this.m_cZapImpactPrefab, lPosition, Quaternion.identity) as GameObject).transform;
					lImpactParent.parent = lZappableParentTransform;

					arc.target.parent = lZappableParentTransform;
					AkSoundEngine.PostEvent("Play_shrykrull_lightning_small", this.gameObject);

					break;
				}

				lRandomWeightingReducer += lEvenWeighting;
			}
		}
	}


	private void FindZappableObjects()
	{
		List<Zappable> lstZappablesInRange = new List<Zappable>();
		foreach (ScriptedObject lScriptedObject in ScriptedObject.ScriptedObjects)
		{
			// Keeps only Sligs, Slogs outside StateDrivenDefault, ChantSuppressors, Chantelles,
			// Glukkons and the four mine types. Every other scripted object is skipped.
			if (!(lScriptedObject.GetComponent<Slig>() != null || (lScriptedObject.GetComponent<Slog>() != null && lScriptedObject.GetComponent<Slog>().m_eCurrentState != JAWStateMachine.SMStates.StateDrivenDefault) || lScriptedObject.GetComponent<ChantSuppressor>() != null ||
				lScriptedObject.GetComponent<Chantelle>() != null || lScriptedObject.GetComponent<FlyingMine>() != null || lScriptedObject.GetComponent<ProximityMine>() != null || lScriptedObject.GetComponent<TimedMine>() != null || lScriptedObject.GetComponent<ToggleMine>() != null || lScriptedObject.GetComponent<Glukkon>() != null))
			{
				continue;
			}

			Zappable lZappable = lScriptedObject.GetComponent<Zappable>();
			if (lZappable != null && lScriptedObject.gameObject.activeSelf)
			{
				float lSqrDistanceToShyKrull = (lScriptedObject.transform.position - this.transform.position).sqrMagnitude;
				// Requires the target to be inside zapRange, not already queued and not already
				// marked as zapped.
				if (lSqrDistanceToShyKrull <= this.zapRange * this.zapRange && !this.m_zapTargets.Contains(lZappable) && !lZappable.m_cHasBeenZapped)
				{
					lstZappablesInRange.Add(lZappable);
					this.m_hasZapped = true;
				}
			}
		}
		// Each call removes the nearest remaining candidate from the list, so targets enter the
		// queue in order of distance. Update calls this every frame after CreateZap, so targets
		// that enter range later are added too.
		for (int i = 0; i < lstZappablesInRange.Count; i++)
		{
			this.m_zapTargets.Enqueue(this.GetClosetZappableInRange(lstZappablesInRange));
		}
	}

	/// <summary>
	/// Uses true distance despite the variable name. It returns null for an empty list, and nothing
	/// is removed in that case.
	/// </summary>
	private Zappable GetClosetZappableInRange(List<Zappable> lstZappablesInRange)
	{
		Zappable lClosetZappable = null;
		float lClosetDistance = float.PositiveInfinity;
		for (int i = 0; i < lstZappablesInRange.Count; i++)
		{
			float lSqrDistance = Vector3.Distance(lstZappablesInRange[i].transform.position, this.transform.position);
			if (lSqrDistance < lClosetDistance)
			{
				lClosetDistance = lSqrDistance;
				lClosetZappable = lstZappablesInRange[i];
			}
		}

		if (lstZappablesInRange.Contains(lClosetZappable))
		{
			lstZappablesInRange.Remove(lClosetZappable);
		}

		return lClosetZappable;
	}

	private void Start()
	{
		// Resets the buildup clock before the arcs are built, because ResetInternalArc and
		// ResetExternalArc read m_shrykullTime.
		this.transform.rotation = m_quatInitialRotation;
		this.m_shrykullTime = 0;
		this.CreateInternalArcs();
		this.CreateExternalArcs();
	}

	private void Update()
	{
		// Reset comes before CreateZap so each expiry triggers exactly one zap.
		if (m_timer != null && m_timer.State == Timer.TimerState.Expired)
		{
			m_timer.Reset();
			CreateZap();
		}
		m_shrykullTime += Time.deltaTime;

		if (m_internalArcs != null)
		{
			foreach(LightningArc lInternalArc in this.m_internalArcs)
			{
				// Arcs that have stopped rendering get new endpoints and restart, which keeps the
				// effect flickering.
				if (!lInternalArc.rendering)
				{
					ResetInternalArc(lInternalArc);
				}
			}
		}

		if (m_externalArcs != null)
		{
			foreach(LightningArc lExtrnalArc in this.m_externalArcs)
			{
				if (!lExtrnalArc.rendering)
				{
					ResetExternalArc(lExtrnalArc);
				}
			}
		}

		if (this.m_lstZapArcs.Count > 0)
		{
			this.FindZappableObjects();

			this.m_zapTime += Time.deltaTime;

			if (m_zapTime > this.m_zapDelays)
			{
				m_zapTime = 0;

				// When a volley finds no targets the attack is marked finished. m_zapping then
				// turns false unless the timer is counting down again.
				if (this.m_zapTargets.Count <= 0)
				{
					m_hasFinished = true;
				}
				else
				{
					App.camera.TriggerExposureEffect(1,"Exposure Layer 1.Shrykull_exposure", true);

					m_hasFinished = false;
					// Fires at most m_nBigZapsPerAttack targets per volley. Big arc i is re-aimed
					// at the i-th target dequeued.
					for (int i = 0; i < this.m_nBigZapsPerAttack; i++)
					{
						if (this.m_zapTargets.Count > 0)
						{
							DoShrykullZapVibration();

							Zappable lZappable = this.m_zapTargets.Dequeue();
							// Every Shrykull hit carries a damage value of 100 and is delivered
							// through the target's transform.
							TakeDamageMessage lMessage = new TakeDamageMessage(TakeDamageMessage.Types.Shrykull, 100, 0.3f, this.transform);
							Messenger.SendMessage(lMessage, lZappable.transform);

							m_lstZapArcs[i].target = lZappable.target;
							m_lstZapArcs[i].Reset();
						}
					}
				}
			}
		}
	}

    private void LateUpdate()
    {
        // Runs after the frame's movement so the parent's rotation never shows on the effect.
        this.transform.rotation = m_quatInitialRotation;
    }

	public void StartZapTimer()
	{
		// Starts the buildup countdown. Update calls CreateZap when the timer expires.
		this.m_timer.Start(this.buildupDuration);
		this.m_timerCountingDown = true;
	}

    void OnDestroy()
    {
        // External targets may have been moved to world level or under zappables, so they are
        // destroyed explicitly here rather than through this object's children.
        this.DestroyInternalArcs();
        this.DestroyExternalArcs();

		AkSoundEngine.StopAll(this.gameObject);
    }

    protected void DoShrykullZapVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ShryukllZapsTarget);
    }

}
