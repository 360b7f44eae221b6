/*
 * Expands a Bubble from zero to its maxRadius over duration and detonates Explosives as the ring
 * reaches them. Awake sets the growth speed and prepares one explosion damage message. Start
 * records which Explosives lie within maxRadius at that moment and starts any attached Shockwave
 * effect. Update grows the radius, sends the message to each recorded Explosive once the radius
 * covers its distance, and destroys the object once the radius passes maxRadius.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Mechanics/Explosions/Spirit Ring/Shockwave")]
[RequireComponent(typeof(Bubble))]
public class SpiritRingShockwave : MonoBehaviour
{
    public Bubble m_bubble;

    [SerializeField]
    private float m_duration = 1.0f;
    public float duration
    {
        get
        {
            return m_duration;
        }
        set
        {
            // Clamped above zero so the speed division in Awake can never divide by zero.
            m_duration = Mathf.Max(float.Epsilon, value);
        }
    }

    private List<Explosive> m_lstExplosivesInRange = new List<Explosive>();

    private float m_radiusSpeed;

    private TakeDamageMessage m_damageMessage;
    private TakeDamageMessage damageMessage;

    private void Awake()
    {
        m_bubble = GetComponent<Bubble>();

        if (m_bubble != null)
        {
            m_bubble.radius = 0f;
            // Growth speed is maxRadius over duration, for example 10 / 2 = 5 units per second. It
            // is computed once, so changing duration afterwards has no effect.
            this.m_radiusSpeed = this.m_bubble.maxRadius / Mathf.Max(float.Epsilon, this.duration);
            // Carries maxRadius and a type filter that lists Explosive, and is shared by every
            // detonation.
            damageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Explosion, 100, 0f, base.transform, this.m_bubble.maxRadius, new List<System.Type>
            {
                typeof(Explosive)
            });
        }
    }

    // Use this for initialization
    void Start()
    {
        // Get Explosives in the scene.
        if (this.m_bubble != null)
        {
            // Snapshot taken once. Explosives that come within range later are never added.
            foreach (ScriptedObject lScriptedObject in ScriptedObject.ScriptedObjects)
            {
                Explosive explosive = lScriptedObject.GetComponent<Explosive>();

                if (explosive != null)
                {
                    float lMagnitude = (this.transform.position - explosive.transform.position).magnitude;
                    if (lMagnitude <= this.m_bubble.maxRadius)
                    {
                        m_lstExplosivesInRange.Add(explosive);
                    }
                }
            }
        }

        Shockwave attachedShockwaveEffect = this.GetComponent<Shockwave>();
        if (attachedShockwaveEffect != null)
        {
            attachedShockwaveEffect.CreateShockwave();
        }

    } //! Start()

    // Update is called once per frame
    void Update()
    {
        if (m_bubble != null)
        {
            m_bubble.radius += m_radiusSpeed * Time.deltaTime;

            //Explode Explosives
            for (int i = 0; i < this.m_lstExplosivesInRange.Count; i++)
            {
                float lMagnitude = (this.transform.position - this.m_lstExplosivesInRange[i].transform.position).magnitude;
				// The message is sent once when the ring passes an explosive, which then
				// leaves the list.
				if (this.m_bubble.radius >= lMagnitude)
				{
					Messenger.SendMessage(this.damageMessage, this.m_lstExplosivesInRange[i].transform);
					this.m_lstExplosivesInRange.RemoveAt(i);
					// Steps the index back so the element shifted into slot i is still checked
					// this frame.
					i--;
				}
            }

            //If shockwave has travelled its maximum distance
            if (m_bubble.radius > m_bubble.maxRadius)
            {
                Destroy(this.gameObject);
            }
        }

    } //! Update()

} //! class SpiritRingShockwave
