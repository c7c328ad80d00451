using UnityEngine;

// Inspector attribute: a string the inspector picks among the names of an enum.
public class EnumAttribute : PropertyAttribute
{
	public System.Type m_EnumType;

	public EnumAttribute(System.Type i_EnumType)
	{
		m_EnumType = i_EnumType;
	}
}
