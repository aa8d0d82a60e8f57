public abstract class GuiRootRepositioned : GuiRoot
{
	public bool _ShouldReposition = false;

	/**
	 * Repositions its subgui according to coded rules
	 * */
	protected abstract void Reposition();

	protected override void OnSubGuiSizeChanged(){
		base.OnSubGuiSizeChanged();
		RecalculateComposedAreaSize();
	}

	//Is called when calculating Composed area size, so you can set properties of children before it

	protected override void DoBeforeRecalculatingSize(){
		base.DoBeforeRecalculatingSize();
		Reposition();

	}

	public bool ShouldReposition{
		get {
			return _ShouldReposition;
		}
		set{
			_ShouldReposition = value;
		}
	}
	
	protected virtual void Update ()
	{
		if(ShouldReposition){
			RecalculateComposedAreaSize();
			ShouldReposition = false;
		}
	}
}
