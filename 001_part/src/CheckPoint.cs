using UnityEngine;

/// <summary>
/// A plain checkpoint marker.
/// </summary>
public class CheckPoint : CheckPointBase
{
}
