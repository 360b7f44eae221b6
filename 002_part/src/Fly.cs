/*
 * Mouse-look flying movement. Each frame, mouse movement adds to stored Euler angles, and the
 * horizontal and vertical input axes move the object in its own local space, scaled by frame time
 * and speed.
 */
using System;
using UnityEngine;

// Fly
[System.Serializable]
public class Fly : MonoBehaviour {
  public float speed;
  public float hoverDistance;
  public float rotateSpeed;
  private Vector3 rotation;
  public int div;
  public Fly() {
    speed = 10f;
    hoverDistance = 5f;
    rotateSpeed = 10f;
    rotation = Vector3.zero;
    div = 2;
  }
  public virtual void LateUpdate() {
    // Dividing by div scales mouse sensitivity: a mouse delta of 1 with rotateSpeed 10 and div 2
    // turns 5 degrees.
    rotation.y = rotation.y + Input.GetAxis("Mouse X") * rotateSpeed / div;
    rotation.x = rotation.x - Input.GetAxis("Mouse Y") * rotateSpeed / div;
    this.transform.eulerAngles = rotation;
    this.transform.Translate(Input.GetAxis("Horizontal") * Time.deltaTime * speed, 0, Input.GetAxis("Vertical") * Time.deltaTime * speed);
  }
  public virtual void Main() {
  }
}
