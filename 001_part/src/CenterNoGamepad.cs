using UnityEngine;

/// <summary>
/// Keeps the widget's left anchor offset from the editor only while a gamepad is connected,
/// otherwise pins it to zero.
/// </summary>
public class CenterNoGamepad : MonoBehaviour
{
    private UIWidget mThisWidget;
    private int mAnchor = 0;
    // Use this for initialization
    void Awake()
    {
        mThisWidget = GetComponent<UIWidget>();
        if (mThisWidget)
        {
            mAnchor = mThisWidget.leftAnchor.absolute;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so a missing UIWidget throws here even though Awake tolerated it.
        mThisWidget.leftAnchor.absolute = (InputManager.IsGamepadConnected() ? mAnchor : 0);
    }
}
