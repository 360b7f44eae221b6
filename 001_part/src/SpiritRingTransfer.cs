/*
 * Runs a Bubble ring that either grows from zero to maxRadius (Send) or shrinks from maxRadius to
 * zero (Receive) over duration, then destroys its object. Awake sets the starting radius and the
 * speed of maxRadius over duration, and in Send mode starts any attached Shockwave effect.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanics/Explosions/Spirit Ring/Transfer")]
[RequireComponent(typeof(Bubble))]
public class SpiritRingTransfer : MonoBehaviour
{

    public enum Mode
    {
        Send,
        Receive,
    }

    /// <summary>
    /// Mode is read in Awake for setup and each frame for direction. Changing it after Awake
    /// reverses the motion without resetting the radius.
    /// </summary>
    [SerializeField]
    private Mode m_mode;
    public Mode mode
    {
        get { return m_mode; }
        set { m_mode = value; }
    }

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
            m_duration = Mathf.Max(float.Epsilon, value);
        }
    }

    public Bubble m_bubble;
    private float m_radiusSpeed;



    private void Awake()
    {
        m_bubble = GetComponent<Bubble>();

        if (m_bubble != null)
        {
            // For example, maxRadius 3 and duration 1.5 give 2 units per second, computed once
            // from the serialized value.
            this.m_radiusSpeed = this.m_bubble.maxRadius / Mathf.Max(float.Epsilon, this.m_duration);

            if (this.mode == Mode.Send)
            {
                this.m_bubble.radius = 0f;
            }
            else
            {
                this.m_bubble.radius = this.m_bubble.maxRadius;
            }
        }

        if (this.mode == Mode.Send)
        {
            Shockwave attachedShockwaveEffect = this.GetComponent<Shockwave>();
            if (attachedShockwaveEffect != null)
            {
                attachedShockwaveEffect.CreateShockwave();
            }
        }

    } //! Awake()

    // Update is called once per frame
    private void Update()
    {
        if (m_bubble != null)
        {
            if (this.mode == Mode.Send)
            {
                m_bubble.radius += this.m_radiusSpeed * Time.deltaTime;
                // Send ends when the radius strictly exceeds maxRadius.
                if (m_bubble.radius > m_bubble.maxRadius)
                {
                    Object.Destroy(this.gameObject);
                }
            }
            else
            {
                m_bubble.radius -= this.m_radiusSpeed * Time.deltaTime;
                // Receive ends as soon as the radius reaches zero or below.
                if (m_bubble.radius <= 0)
                {
                    Destroy(this.gameObject);
                }
            }
        }

    } //! Update()

} //! class SpiritRingTransfer
