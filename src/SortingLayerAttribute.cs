using UnityEngine;

// Inspector attribute: a string the inspector picks among the sorting layers.
public class SortingLayerAttribute : PropertyAttribute
{
	public SortingLayerAttribute()
	{
	}
}
