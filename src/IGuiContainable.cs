using UnityEngine;

/// <summary>
/// A gui that a pooled table can fill from one content object, measure and give back to its pool.
/// </summary>
public interface IGuiContainable
{
	object GetContent();

	void LoadFromContent(object content);

	void returnToPool();

	Vector2 getMySize();

	void setRolledUp();

	void UpdateContent();
}
