// Stand-in for the Standard Assets image effect Vignetting: a camera component that is only switched on and off; nothing is drawn.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
}
