using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using UnityEngine;



/// <summary>
/// Can add GUI elements to list and then they keep their relative offset. You can also specify only one subgui and then it is no longer responsible for its position.
/// </summary>
public abstract class GuiInstantier : PoolableObject {

	/// <summary>
	/// return new instance of loadable element.
	/// </summary>
	protected abstract IGuiContainable CreateContainableInstance();

	/// <summary>
	/// Creates the GUI from content.
	/// </summary>
	/// <returns>The gui from content.</returns>
	/// <param name="content">Content.</param>
	public virtual Gui CreateGuiFromContent(object content){
		IGuiContainable itemGui = CreateContainableInstance();
		itemGui.LoadFromContent(content);
		return itemGui as Gui;
	}

	public virtual Vector2 getDimsForItem(object item){
		return new Vector2(10, 10);
	}

	public List<Gui> GetLoadedInstances(List<object> InstantiateByContent){
		List<Gui> result = new List<Gui>();
		foreach(object itemContent in InstantiateByContent){
			Gui gui = CreateGuiFromContent(itemContent);
			if(gui.GetType() != typeof(LoginTableButton))
				result.Add(gui);
		}
		return result;
	}

	public virtual Vector3 getOffset(object item){
		return Vector3.zero;
	}
}
