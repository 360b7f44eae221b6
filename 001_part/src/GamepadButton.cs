/*
 * Shows its object only while a gamepad is connected and registers that object with the app on
 * each Update that runs, unregistering it when destroyed.
 */
using UnityEngine;

public class GamepadButton : MonoBehaviour
{

    public virtual void Update()
    {
        if (InputManager.IsGamepadConnected())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        App.getInstance().RegisterGamepadObject(gameObject);
    }

    public virtual void OnDestroy()
    {
        App.getInstance().UnregisterGamepadObject(gameObject);
    }
}
