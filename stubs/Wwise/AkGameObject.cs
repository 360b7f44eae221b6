// Stand-in for Wwise's AkGameObject (Audiokinetic Wwise Unity integration): the component that registers its object with the sound engine; there is nothing to register here.
using UnityEngine;

public class AkGameObject : MonoBehaviour
{
}
