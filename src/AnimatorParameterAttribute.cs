using UnityEngine;

// Inspector attribute: the name of the Animator field whose parameters the inspector offers.
public class AnimatorParameterAttribute : PropertyAttribute
{
	public string m_AnimatorField;

	public AnimatorParameterAttribute(string i_AnimatorField)
	{
		m_AnimatorField = i_AnimatorField;
	}
}
