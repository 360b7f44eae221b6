// Stand-in for NGUI's UIPlayAnimation (Tasharen NGUI): the game only looks it up; its menu animations are played by the game's own code through ActiveAnimation.
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
}
