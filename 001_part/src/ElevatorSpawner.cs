/*
 * Spawns copies of the inherited prefab as children of an assigned transform, then switches its
 * own Enabled flag off, so each enabled period yields only one object.
 */
using UnityEngine;

[System.Serializable]
public class   ElevatorSpawner : Spawner
{
    [SerializeField]
    private Transform m_cElevator;

    public Transform Elevator
    {
        get { return m_cElevator; }
        set { m_cElevator = value; }
    }

    public override Transform Spawn()
    {
        Transform newObject = (Instantiate(m_cSpawned, transform.position, transform.rotation) as GameObject).transform;
        // Parenting makes the spawned object follow m_cElevator; a null m_cElevator leaves it at
        // the scene root.
        newObject.parent = m_cElevator;
        Enabled = false;
        return newObject;
    }

    public override Transform Spawn(Transform cSpawnPoint)
    {
        Transform newObject = (Instantiate(m_cSpawned, cSpawnPoint.position, cSpawnPoint.rotation) as GameObject).transform;
        newObject.parent = m_cElevator;
        Enabled = false;
        return newObject;
    }
}
