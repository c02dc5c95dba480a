/*
 * A component whose only content is the UIWidget field devider.
 */
using UnityEngine;

public class SearchOpponentListItem : MonoBehaviour {
	public UIWidget devider;
}
