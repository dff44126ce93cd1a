using UnityEngine;

/// <summary>
/// The cell shape A shows in place of its block while it sits on a filled spot.
/// </summary>
public class Block4A : MonoBehaviour {
}
