/*
 * Forces this object active whenever it wakes, on every platform.
 */
using UnityEngine;

public class AndroidNode : MonoBehaviour {
    void Awake()
    {
        this.gameObject.SetActive(true);
    }
}
