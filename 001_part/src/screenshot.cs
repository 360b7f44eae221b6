// Add this script to your camera object.
// Press Home to save a screenshot at any time.

using UnityEngine;
using System;

/// <summary>
/// Saves a PNG screenshot while Home is held.
/// </summary>
public class screenshot : MonoBehaviour
{
    public int m_screenshotSize;

    void Start()
    {
    }

    void Update()
    {
        // GetKey is true every frame the key is held, so holding Home saves a screenshot each
        // frame.
        if (Input.GetKey(KeyCode.Home))
        {
            TakeScreenshot();
        }
    }

    void TakeScreenshot()
    {
        string date = DateTime.Now.Day.ToString() + '-' + DateTime.Now.Month.ToString() + '-' + DateTime.Now.Year.ToString();
        // Parts are joined without padding, e.g. 9:05:03.007 gives "9537", so names are not
        // sortable and may collide.
        string time = DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString();
        string screenShotName = "Screenshot " + date + " " + time + ".png";
        // m_screenshotSize scales the resolution; values of 0 or 1 give the screen size.
        Application.CaptureScreenshot(screenShotName, m_screenshotSize); // file path, EXTRA SIZE MULTIPLIER
    }
}
