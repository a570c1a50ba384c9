/*
 * Rotates the object every frame at rate degrees per second about x when axis is 0, about y when
 * it is 1, and about z for any other value.
 */
using UnityEngine;

public class Spin : MonoBehaviour {

    public float rate = 60f;
    public int axis = 2;

    void Update () {
        if(axis == 0) { // x spin
            transform.Rotate(Time.deltaTime * rate, 0f, 0f);
        }
        else if(axis == 1) { //y spin
            transform.Rotate(0f, Time.deltaTime * rate, 0f);
        }
        else { //z rotation
            transform.Rotate(0f, 0f, Time.deltaTime * rate);
        }
    }
}
