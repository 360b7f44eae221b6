/*
 * Calls a Spawner on this object or a child at random intervals, restarting a pooled timer with a
 * fresh duration between the configured minimum and maximum after each expiry.
 */
using UnityEngine;

[RequireComponent(typeof(Spawner))]
public class RandomSpawner : MonoBehaviour
{
    public float m_minSpawnTime;
    public float m_maxSpawnTime;

    private Spawner m_spawner;
    private Timer m_timer;

    private void Start()
    {
        m_spawner = GetComponentInChildren<Spawner>();

        m_timer = TimerManager.GetTimer();
        m_timer.Start(Random.Range(m_minSpawnTime, m_maxSpawnTime));
    }

    private void Update()
    {
        if (m_timer != null && m_timer.State == Timer.TimerState.Expired)
        {
            // Reset clears the expired state before spawn() starts the timer again.
            m_timer.Reset();
            spawn();
        }
    }

    private void spawn()
    {
        m_spawner.Spawn();
        m_timer.Start(Random.Range(m_minSpawnTime, m_maxSpawnTime));
    }
}
