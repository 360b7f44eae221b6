using UnityEngine;

public class UICamera4x3AspectRatio : MonoBehaviour
{
    public Transform CameraNode;

    public static float CalculateFOV(float BaseFOV)
    {
        // Converts vertical FOV to the 16:9 horizontal angle, then to vertical at 4:3; 60 becomes
        // about 75.2.
        float VOV = 57.29578f * (2f * Mathf.Atan(Mathf.Tan(0.017453292f * (BaseFOV / 2f)) * (1.7777778f)));
        float HOV = 57.29578f * (2f * Mathf.Atan(Mathf.Tan(0.017453292f * VOV / 2f) * (0.75f)));
        return HOV;
    }

    public virtual void Awake()
    {
        Camera CameraNode_ = (Camera)CameraNode.GetComponent(typeof(Camera));
        if ((bool)CameraNode_)
        {
            float AspectRatio = (float)Screen.width / (float)Screen.height;
            // Only ratios within 0.1 of 4:3 (1.333) are widened.
            if (AspectRatio > 1.2333333f && AspectRatio < 1.4333334f)
            {
                CameraNode_.fieldOfView = CalculateFOV(CameraNode_.fieldOfView);
            }
        }
    }

}
