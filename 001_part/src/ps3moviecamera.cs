/*
 * Queries the app's movie-playing state before its camera renders.
 */
using UnityEngine;

public class ps3moviecamera : MonoBehaviour {
    void OnPreRender()
    {
        if (App.getInstance() && App.getInstance().IsMoviePlaying())
        {
        }
    }
}
