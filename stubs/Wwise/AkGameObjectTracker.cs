// Stand-in for Wwise's AkGameObjectTracker (Audiokinetic Wwise Unity integration): keeps a moving object's sound position up to date; there is no sound position here.
using UnityEngine;

public class AkGameObjectTracker : MonoBehaviour
{
}
