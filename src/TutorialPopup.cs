using DaltaZo;

// Shows the pages of a tutorial, one at a time.
public class TutorialPopup : Window
{
	public void Setup(TutorialManager.TutorialPrefabInfoLinker i_Tutorial) { }
	public void ClosePrefab() { }
	public bool IsInTutorial() { return false; }
	public bool CheckForTrigger(TutorialManager.TutorialTrigger i_Trigger) { return false; }
}
