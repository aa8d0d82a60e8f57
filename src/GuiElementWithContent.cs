using System.Linq;
using UnityEngine;

public abstract class GuiElementWithContent : GuiElement, IGuiContainable
{
	/**This element natural behaviours are fully deterministic derived from the structure of loaded object.
	 * 
	 */
	protected object ElementContent;


	public override void FreeResources ()
	{
		base.FreeResources();
		ElementContent = null;
	}

	public object GetContent(){
		return ElementContent;
	}

	public virtual void LoadFromContent(object loadContent){
		ElementContent = loadContent;
	}

	public void returnToPool(){
		MarkAsPoolFree();
	}
	
	public Vector2 getMySize(){
		return Area.Size;
	}

	public virtual void setRolledUp(){
        Debug.Log("set rolled up on base element - no effect!!!");
	}
}
