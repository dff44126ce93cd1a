/*
 * Static slot for the game manager, set by GameOver.OnShareClick.
 */
using UnityEngine;

public class IOSBridge
{   
    public static GameManager gameManager;
}
