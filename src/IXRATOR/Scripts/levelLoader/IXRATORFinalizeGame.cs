/*
 * Ends a run by starting one of two event sequences, chosen by a static mode that any script can
 * set beforehand. It then sets the shared difficulty to -1, which also notifies every difficulty
 * listener.
 */
using UnityEngine;

public class IXRATORFinalizeGame : MonoBehaviour
{
    /// <summary>
    /// Static, so a value set before the level ends is used here and stays set until changed again.
    /// </summary>
    public static FinalizeMode Finalize = FinalizeMode.Default;
    public EventSequence DefaultFinalizer;
    public EventSequence SkipSumbission;

    public void FinalizeGame()
    {
        switch (Finalize)
        {
            case FinalizeMode.Default:
                DefaultFinalizer._Startsequence();
                break;
            case FinalizeMode.SkipSubmission:
                SkipSumbission._Startsequence();
                break;
        }

        // Assigning through the property raises OnDifficultyChanged with -1.
        GamePlayStatics.Settings.DifficultySettings.Difficulty = -1;
    }

    public enum FinalizeMode {Default, SkipSubmission}
}
