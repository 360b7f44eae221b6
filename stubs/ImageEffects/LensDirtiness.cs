// Stand-in for the asset-store image effect LensDirtiness: a camera component that is only switched on and off; nothing is drawn.
using UnityEngine;

public class LensDirtiness : MonoBehaviour
{
}
