using UnityEngine;
using SaveLoad;

/// <summary>
/// Holds no behaviour.
/// </summary>
public class LevelSelect : MonoBehaviour
{
}
