using UnityEngine;

// Inspector attribute: a list whose entries the inspector names after an enum.
public class FollowEnumAttribute : PropertyAttribute
{
	public System.Type m_EnumType;

	/// <summary>
	/// Applied as [FollowEnum(typeof(SomeEnum))] on a serialized list field.
	/// </summary>
	public FollowEnumAttribute(System.Type i_EnumType)
	{
		m_EnumType = i_EnumType;
	}
}
