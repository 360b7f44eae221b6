// Stand-in for the asset-store image effect Glow11: a camera component that is only switched on and off; nothing is drawn.
using UnityEngine;

public class Glow11 : MonoBehaviour
{
}
