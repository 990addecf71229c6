/*
 * Awards ScoreToAdd when this object's OnKilled fires, recording it both in the anti-cheat state
 * and in the run score.
 */
using UnityEngine;

public class HODLDestructionScore : MonoBehaviour
{
    public int ScoreToAdd = 1;

    private void Start()
    {
        GetComponent<GameobjectData>().OnKilled.AddListener(()=> {
            HODLAntiCheat.AddDivine(9, 9, ScoreToAdd);
            HODLController.AddScore(ScoreToAdd);
        });
    }

}
