/*
 * Transform helpers that replace or shift a single axis of the world or local position, flip the
 * sign of the x scale, and broadcast a message across the scene. Each setter fills the shared
 * static positionBuffer completely, copying the untouched axes from the transform. It then assigns
 * the whole vector back, because a Unity transform's position is set only as a full Vector3.
 */
using UnityEngine;

public static class ToolsGameObject
{
    public static void setTransformScaleXPositiveNegative(Transform trans, bool positive)
    {
        // Flips only on a sign mismatch and treats 0 as positive: x of 2 with positive false
        // becomes -2, while x of -2 stays as it is.
        if ((trans.localScale.x >= 0 && positive==false) || (trans.localScale.x < 0 && positive == true))
        {
            positionBuffer = trans.localScale; positionBuffer.x = -positionBuffer.x;
            trans.localScale = positionBuffer;
        } 
    }

    /// <summary>
    /// Scratch vector shared by every method here. Its old contents never matter, because each use
    /// overwrites all three components.
    /// </summary>
    static private Vector3 positionBuffer;

    public static Transform UpdateXPosition(Transform go, float x)
    {
        positionBuffer.x = x;
        positionBuffer.y = go.position.y;
        positionBuffer.z = go.position.z;
        go.position = positionBuffer;
        return go;
    }

    public static Transform UpdateYPosition(Transform go, float y)
    {
        positionBuffer.x = go.position.x;
        positionBuffer.y = y;
        positionBuffer.z = go.position.z;
        go.position = positionBuffer;
        return go;
    }

    public static Transform UpdateZPosition(Transform go, float z)
    {
        positionBuffer.x = go.position.x;
        positionBuffer.y = go.position.y;
        positionBuffer.z = z;
        go.position = positionBuffer;
        return go;
    }

    public static Transform UpdateLocalXPosition(Transform go, float x)
    {
        positionBuffer.x = x;
        // go.transform on a Transform is that same Transform.
        positionBuffer.y = go.transform.localPosition.y;
        positionBuffer.z = go.transform.localPosition.z;
        go.transform.localPosition = positionBuffer;
        return go;
    }

    public static Transform UpdateLocalYPosition(Transform go, float y)
    {
        positionBuffer.x = go.transform.localPosition.x;
        positionBuffer.y = y;
        positionBuffer.z = go.transform.localPosition.z;
        go.transform.localPosition = positionBuffer;
        return go;
    }

    public static GameObject UpdateLocalXYPosition(GameObject go, Vector2 vector)
    {
        Transform transform = go.transform;
        // These are two separate local writes; the second reads back the x set by the first.
        UpdateLocalXPosition(transform, vector.x);
        UpdateLocalYPosition(transform, vector.y);
        return go;
    }

    public static Transform UpdateXYPosition(Transform go, Vector2 vector)
    {
        positionBuffer.x = vector.x;
        positionBuffer.y = vector.y;
        positionBuffer.z = go.position.z;
        go.position = positionBuffer;
        return go;
    }

    public static void ShiftLocalXPosition(Transform go, float x)
    {
        UpdateLocalXPosition(go, go.localPosition.x + x);
    }

    public static void ShiftLocalYPosition(Transform go, float y)
    {
        UpdateLocalYPosition(go, go.localPosition.y + y);
    }

    public static void BroadcastAll(string fun, object msg = null)
    {
        // FindObjectsOfType returns only active objects. Only roots are sent the message, since
        // BroadcastMessage already reaches their children, and DontRequireReceiver means objects
        // without the method raise no error.
        GameObject[] gos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));

        foreach (GameObject go in gos)
        {
            if (go && go.transform.parent == null)
            {
                go.gameObject.BroadcastMessage(fun, msg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
