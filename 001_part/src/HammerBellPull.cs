using UnityEngine;

/// <summary>
/// No behaviour in this script.
/// </summary>
public class HammerBellPull : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
