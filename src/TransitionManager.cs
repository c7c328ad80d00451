using DaltaZo;

// Moves from one window to another behind the transition popup.
public class TransitionManager : Singleton<TransitionManager>
{
	public void TransitionFromTo(WindowID.ID i_From, WindowID.ID i_To)
	{
		WindowManager.Instance.AddWindow(WindowID.ID.TransitionPopup);
		(WindowManager.Instance.GetWindow(WindowID.ID.TransitionPopup) as TransitionPopup).TransitionFromTo(i_From, i_To);
	}
}
