/*
 * Contract for pooled GUI items that hold content, report size and can be rolled up.
 */
using UnityEngine;

public interface IGuiContainable
{
	object GetContent();

	void LoadFromContent(object content);

	void returnToPool();

	Vector2 getMySize();

	void setRolledUp();

	void UpdateContent();
}
