using System.Collections.Generic;
using UnityEngine; 

public class CameraHotSpot : MonoBehaviour
{
    public float InnerRadius;

    #region
    //these methods help keep a centralized list of all of the Hot Spots in the level
    public static List<CameraHotSpot> m_HotSpots = new List<CameraHotSpot>();
    /// <summary>
    /// Registered in a static list for its lifetime and removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        m_HotSpots.Add(this);
    }

    void Start()
    {
    }

    void Update()
    {
    }

     void OnDestroy()
    {
        m_HotSpots.Remove(this);
    }

    #endregion

    //these two methods will provide the radii that CameraController uses to grow and shrink the hot spots!
    public float GetRadius()
    {
        // The length of the local scale vector, so a scale of (1,1,1) gives about 1.73.
        return transform.localScale.magnitude;   
    }

    public float GetInnerRadius()
    {
        return InnerRadius;
    }

    //heatmap portion of the script
    public float heat = 0;
}
