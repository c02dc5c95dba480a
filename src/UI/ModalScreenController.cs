using UnityEngine;

/// <summary>
/// The root that alerts are created under; it stays active while its children come and go.
/// </summary>
public class ModalScreenController : MonoBehaviour
{
}
