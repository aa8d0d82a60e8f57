/*
 * MonoBehaviour base that sets one world axis of its own transform through ToolsGameObject and
 * leaves the other two unchanged.
 */
using UnityEngine;

public class TransformController : MonoBehaviour
{
    public TransformController()
    { }

    public void UpdateXPosition(float x)
    {
        ToolsGameObject.UpdateXPosition(this.transform, x);
    }

    public void UpdateYPosition(float y)
    {
        ToolsGameObject.UpdateYPosition(this.transform, y);
    }

    public void UpdateZPosition(float z)
    {
        ToolsGameObject.UpdateZPosition(this.transform, z);
    }
}
