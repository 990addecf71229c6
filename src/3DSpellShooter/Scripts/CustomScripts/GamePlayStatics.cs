/*
 * Static references shared across gameplay scripts, plus one settings instance created when the
 * class is first used.
 */
using UnityEngine;

public static class GamePlayStatics
{
    public static HUD GlobalHUD;
    public static Player CurrentPlayer;
    public static AutoScroller AutoScrollSystem;
    public static AudioManagement AudioManager;

    public static IXRATORSettings Settings = new IXRATORSettings();
}
