// Stand-in for the Standard Assets image effect Bloom: a camera component that is only switched on and off; nothing is drawn.
using UnityEngine;

public class Bloom : MonoBehaviour
{
}
