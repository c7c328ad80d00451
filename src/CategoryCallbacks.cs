/*
 * Forwards the category intro's finish to ShowQuestionWindow; PlayCategorySound's body is empty.
 */
using UnityEngine;

public class CategoryCallbacks : MonoBehaviour
{
    public ShowQuestionWindow m_ShowQuestionWindow;

    public void CategoryIntroFinished()
    {
        m_ShowQuestionWindow.CategoryIntroFinished();
    }

    public void PlayCategorySound()
    {
    }
}
