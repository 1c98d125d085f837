using UnityEngine;

/// <summary>
/// On the main camera of the scenes where the player walks; isSharp is set while a dialogue holds
/// the focus.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public bool isSharp;
}
