using UnityEngine;

/// <summary>
/// The height a list row takes up, read when rows are stacked.
/// </summary>
public class ListItemDef : MonoBehaviour
{
	public float height = 100f;
}
