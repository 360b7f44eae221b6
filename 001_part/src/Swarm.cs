/*
 * Moves a cloud of particles, one per drone, around this transform with script-driven motion
 * instead of the particle simulation. Awake emits all particles at once and pauses the system.
 * From then on, DoUpdate rewrites each position every frame: a drifting leg toward a random point,
 * a forward push that yaws steadily, and a trailing shift from the transform's movement. LandDrone
 * sends single drones to a fixed point and LaunchDrone returns them to wandering. All instances
 * share one static buffer of random values, refilled each frame by whichever instance claimed it
 * first.
 */
using UnityEngine;
using System;
using System.Threading;

public class Swarm : MonoBehaviour {

    public static bool UseOldSwarm = false;

    /// <summary>
    /// m_updateTime holds the seconds left on the current drift leg; once it is below zero, a
    /// wandering drone picks a new leg and a landing drone snaps to m_landPosition.
    /// </summary>
    public struct Drone {
        public float m_updateTime;
        public Vector3 m_driftVelocity;
        public Vector3 m_landPosition;
        public Vector3 m_forward;
        public Quaternion m_rotation;
        public bool m_bHide;
        public bool m_land;
    };

    [SerializeField]
    private Transform m_dronePrefab;

    public Drone[] m_drones;

    [SerializeField]
    private float m_radius = 1;

    [SerializeField]
    private int m_droneCount = 100;

    [SerializeField]
    private float m_droneSpeed = 4;

    public float m_droneAngularSpeed;

    public Vector3 m_oldPosition;

    public ParticleSystem m_particleSystem;
    private ParticleSystem.Particle[] m_particles;

    private const int m_maxRandoms = 32;
    private static float[] m_randoms = new float[m_maxRandoms];
    private static Swarm m_randomController = null;

    private Thread m_testThread;

    private int m_test;

    private UnityEngine.Object m_guard = new UnityEngine.Object();

    public Transform dronePrefab {
        get { return m_dronePrefab; }
        set { m_dronePrefab = value; }
    }

    public float radius {
        get { return m_radius; }
        set { m_radius = value; }
    }

    public int droneCount {
        get { return m_droneCount; }
        set { m_droneCount = value; }
    }

    public float droneSpeed {
        get { return m_droneSpeed; }
        set { m_droneSpeed = value; }
    }

    /// <summary>
    /// Example: 3 units away with droneSpeed 4 and the default scale gives speed 2 and a 1.5 second
    /// leg.
    /// </summary>
    public void LandDrone(int droneIndex, Vector3 destination, float speedScale = 0.5f) {
        if (droneIndex < 0 || droneIndex >= droneCount)
            return;

        m_drones[droneIndex].m_land = true;
        // Starts from the drone's current particle position, so the leg ends at the destination.
        Vector3 delta = destination - m_particles[droneIndex].position;
        float d = delta.magnitude;
        float speed = droneSpeed * speedScale;
        m_drones[droneIndex].m_updateTime = d / speed;
        m_drones[droneIndex].m_driftVelocity = delta.normalized * speed;
        m_drones[droneIndex].m_landPosition = destination;
    }

    public Vector3 GetLandingPosition(int droneIndex) {
        if (droneIndex < 0 || droneIndex >= droneCount)
            return Vector3.zero;

        return m_drones[droneIndex].m_landPosition;
    }

    public void LaunchDrone(int droneIndex) {
        if (droneIndex < 0 || droneIndex >= droneCount)
            return;

        if (m_drones[droneIndex].m_land) {
            m_drones[droneIndex].m_land = false;
            // Zero time makes the next DoUpdate give the drone a new wander leg right away.
            m_drones[droneIndex].m_updateTime = 0;
        }
    }

    public void LaunchAll() {
        for (int i = 0; i < droneCount; ++i) {
            LaunchDrone(i);
        }
    }

    public void HideDrone(int droneIndex) {
        m_drones[droneIndex].m_bHide = true;
    }

    public void ShowDrone(int droneIndex) {
        m_drones[droneIndex].m_bHide = false;
    }

    public void ShowAll() {
        for (int i = 0; i < droneCount; ++i) {
            ShowDrone(i);
        }
    }

    public void WakeUp() {
        if (m_cRenderer != null) {
            m_cRenderer.enabled = true;
        }

        // Zero update times make every drone pick a fresh leg on the next DoUpdate.
        for (int i = 0; i < droneCount; ++i) {
            m_particles[i].position = Vector3.zero;
            m_drones[i].m_driftVelocity = Vector3.zero;
            m_drones[i].m_updateTime = 0;
        }
        enabled = true;
    }

    public void Sleep() {
        if (m_cRenderer != null) {
            m_cRenderer.enabled = false;
        }
        enabled = false;
    }

    public void Reset() {
        // Matching the current position keeps the next trailing shift at zero.
        m_oldPosition = transform.position;
        for (int i = 0; i < droneCount; ++i) {
            m_particles[i].position = Vector3.zero;
            m_drones[i].m_driftVelocity = Vector3.zero;
            m_drones[i].m_updateTime = 0;
            m_drones[i].m_land = false;
        }
    }

    void Awake() {
        Transform dp = (Transform)Instantiate(dronePrefab);
        dp.parent = transform;
        dp.transform.localPosition = Vector3.zero;
        m_particleSystem = dp.GetComponent<ParticleSystem>();
        // One particle per drone with emission off; after Emit and Pause, only this script moves
        // them.
        m_particleSystem.maxParticles = droneCount;
        m_particleSystem.emissionRate = 0;
        m_particleSystem.Emit(droneCount);
        m_particleSystem.Pause();
        m_particles = new ParticleSystem.Particle[droneCount];
        m_particleSystem.GetParticles(m_particles);

        m_drones = new Drone[droneCount];

        for (int i = 0; i < droneCount; ++i) {
            m_drones[i].m_bHide = false;
            m_drones[i].m_updateTime = 0;
            m_drones[i].m_forward = new Vector3(0, 0, 1);
            m_particles[i].position = UnityEngine.Random.insideUnitSphere * radius;
        }

        m_particleSystem.SetParticles(m_particles, droneCount);

        m_oldPosition = transform.position;

        // The first instance to wake owns the shared random buffer.
        if (m_randomController == null) {
            m_randomController = this;
            BufferRandoms();
        }

        m_cRenderer = m_particleSystem.GetComponent<Renderer>();
    }

    void OnDestroy() {
    }

    public Renderer m_cRenderer;

    void Update() {
        // Pushes the positions computed last frame before this frame's update.
        m_particleSystem.SetParticles(m_particles, droneCount);
        // Another instance takes over the shared buffer if its owner is gone.
        if (m_randomController == null) {
            m_randomController = this;
        }
        if (m_randomController == this) {
            BufferRandoms();
        }
        m_delta = Time.deltaTime;
        m_pos = transform.position;
        Camera cam = App.camera.camera;
        if (cam != null) {
            Vector3 screenPos = cam.WorldToViewportPoint(transform.position);
            // Off-screen by more than a fifth of the viewport, the swarm skips DoUpdate. Because
            // m_oldPosition is not refreshed then, the first update back applies all movement made
            // meanwhile as a single trailing shift.
            if (screenPos.x < -0.2f ||
                screenPos.x > 1.2f ||
                screenPos.y > 1.2f ||
                screenPos.y < -0.2f) {
                return;
            }
        }
        DoUpdate();
    }

    private static void BufferRandoms() {
        for (int i = 0; i < m_maxRandoms; ++i) {
            m_randoms[i] = UnityEngine.Random.value;
        }
    }

    /// <summary>
    /// Each instance walks its own index around the shared 32 values and wraps to zero.
    /// </summary>
    private float GetRandom() {
        float r = m_randoms[m_randomIndex];
        m_randomIndex++;
        if (m_randomIndex >= m_maxRandoms) {
            m_randomIndex = 0;
        }
        return r;
    }

    private Vector3 GetRandomInsideUnitSphere() {
        // Three values are centered on zero, then normalized, so the result has length one.
        Vector3 v = new Vector3(GetRandom() - 0.5f, GetRandom() - 0.5f, GetRandom() - 0.5f);
        v.Normalize();
        return v;
    }

    private float m_delta;
    private Vector3 m_pos;
    private int m_randomIndex = 0;

    private void DoUpdate() {

        // Yaw rate in degrees per second: droneSpeed 4 and radius 1 give about 458; the epsilon
        // guards a zero radius.
        m_droneAngularSpeed = 360.0f * droneSpeed / (Mathf.PI * radius + float.Epsilon);
        // Drone i is moved back by 0.6·i/droneCount of this frame's movement, so with 100 drones,
        // drone 50 trails by 0.3 of it and later drones lag more.
        Vector3 offset = (m_oldPosition - m_pos) * 0.6f / droneCount;
        m_oldPosition = m_pos;
        for (int i = 0; i < droneCount; ++i) {

            m_drones[i].m_updateTime -= m_delta;

            Vector3 offset1 = Vector3.zero;

            if (m_drones[i].m_land) {
                if (m_drones[i].m_updateTime < 0) {
                    m_drones[i].m_driftVelocity = Vector3.zero;
                    // Once landed, the drift is cleared and the drone is placed on its landing
                    // point each frame before the remaining offsets apply.
                    m_particles[i].position = m_drones[i].m_landPosition;
                }
                // Landing drones keep a small forward spin at a fifth of the speed and drift toward
                // their landing point until the travel time runs out.
                offset1 += m_drones[i].m_driftVelocity;
                offset1 += m_drones[i].m_forward * droneSpeed * 0.2f;
            }
            else {

                if (m_drones[i].m_updateTime < 0) {
                    // update offset
                    Vector3 dest = GetRandomInsideUnitSphere() * radius;
                    Vector3 delta = dest - m_particles[i].position;
                    float d = delta.magnitude;
                    float speed = droneSpeed * 0.5f;
                    m_drones[i].m_updateTime = d / speed;
                    m_drones[i].m_driftVelocity = delta.normalized * speed;
                    // Turns the drone's heading by a random yaw of up to 90 degrees at the start
                    // of each leg.
                    m_drones[i].m_rotation = Quaternion.Euler(0, 90.0f * GetRandom(), 0);
                    m_drones[i].m_forward = m_drones[i].m_rotation * m_drones[i].m_forward;
                }

                offset1 += m_drones[i].m_driftVelocity;
                offset1 += m_drones[i].m_forward * droneSpeed;
            }

            m_particles[i].position += offset1 * m_delta;

            // Every drone turns by the same yaw this frame, so forward headings circle at
            // m_droneAngularSpeed.
            m_drones[i].m_rotation = Quaternion.Euler(0, m_droneAngularSpeed * m_delta, 0);

            m_drones[i].m_forward = m_drones[i].m_rotation * m_drones[i].m_forward;
            
            m_particles[i].position += offset * i;

            if (m_drones[i].m_bHide) {
                // Hidden drones get zero alpha again every frame.
                Color32 c = m_particles[i].color;
                c.a = 0;
                m_particles[i].color = c;
            }

            m_particles[i].lifetime -= m_delta;
            // Refills lifetime so the paused particles never reach zero.
            if (m_particles[i].lifetime <= 0) {
                m_particles[i].lifetime = m_particles[i].startLifetime;
            }
        }
    }
}
