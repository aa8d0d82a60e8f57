/*
 * Forwards every trigger enter, stay and exit event on this object to the Enemy assigned in
 * mainObject.
 */
using UnityEngine;

public class ColisionPasser : MonoBehaviour
{
    public Enemy mainObject;

    void OnTriggerEnter(Collider other)
    {
        mainObject.OnTriggerEnter(other);
    }

    void OnTriggerStay(Collider other)
    {
        mainObject.OnTriggerStay(other);
    }

    void OnTriggerExit(Collider other)
    {
        mainObject.OnTriggerExit(other);
    }
}
