using UnityEngine;

/// <summary>
/// A thing on the tray; touches on it carry it as UserData.
/// </summary>
public class TrayItem : MonoBehaviour {
}
