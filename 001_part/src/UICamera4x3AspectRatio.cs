using UnityEngine;

public class UICamera4x3AspectRatio : MonoBehaviour
{
    public Transform CameraNode;

    public static float CalculateFOV(float BaseFOV)
    {
        // Scales the half-angle tangent by 16/9, giving the horizontal angle a 16:9 screen shows
        // at BaseFOV; 60 gives about 91.5.
        float VOV = Mathf.Rad2Deg * (2f * Mathf.Atan(Mathf.Tan(Mathf.Deg2Rad * (BaseFOV / 2f)) * (1.7777778f)));
        // Scaling by 3/4 gives the 4:3 vertical angle of that width; net tan(result/2) =
        // tan(BaseFOV/2)*4/3, so 60 becomes about 75.2.
        float HOV = Mathf.Rad2Deg * (2f * Mathf.Atan(Mathf.Tan(Mathf.Deg2Rad * VOV / 2f) * (0.75f)));
        return HOV;
    }

    public virtual void Awake()
    {
        Camera nodeCamera = (Camera)CameraNode.GetComponent(typeof(Camera));
        if (nodeCamera)
        {
            float AspectRatio = (float)Screen.width / (float)Screen.height;
            // Only aspect ratios within 0.1 of 4:3 (1.333), such as 1024x768, get the wider FOV.
            if (AspectRatio > 1.2333333f && AspectRatio < 1.4333334f)
            {
                nodeCamera.fieldOfView = CalculateFOV(nodeCamera.fieldOfView);
            }
        }
    }

}
