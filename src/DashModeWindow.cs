using UnityEngine;

// The dash mode panel of the question screen.
public class DashModeWindow : MonoBehaviour
{
	public void TitleAnimInDone() { }
	public void QuestionAnimInDone() { }
	public void ResultAnimInDone() { }
	public void CloseDashMode() { }
}
