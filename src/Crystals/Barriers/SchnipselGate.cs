/*
 * Scatters and reassembles a set of pieces. Each piece sits at its open position plus its stored
 * offset scaled by 1 minus CurrentState, so it is in place when fully open and displaced by the
 * whole offset when closed. The piece list and both lists are built in the editor, where the
 * RecalcStartPos, RecalcEndPos, SetEndPos and SetStartPos flags act as one-shot buttons that
 * OnDrawGizmosSelected clears and carries out while the object is selected.
 */
using Sollevik.Core.UniqueID;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



public class SchnipselGate : BaseGate
{
    public Vector3 Displacement_Min;
    public Vector3 Displacement_Max;

    public bool Relative;

    public bool RecalcStartPos;
    public bool RecalcEndPos;
    public bool SetEndPos;
    public bool SetStartPos;
    public bool Editmode;

    [HideInInspector]
    public List<Transform> Schnipsel;

    [HideInInspector]
    public List<Vector3> OpenPosition;

    [HideInInspector]
    public List<Vector3> ClosePosition;

    public Vector3 OldPosition;


    // Start is called before the first frame update
    void Start()
    {

    }

    public override void StateUpdate()
    {
        float reverse = 1 - CurrentState;

        for (int i = 0; i < Schnipsel.Count; i++)
        {
            // ClosePosition holds offsets, not positions: an open position of (2,0,0) with an
            // offset of (0,-5,0) gives (2,-5,0) at CurrentState 0 and (2,-2.5,0) at 0.5.
            Schnipsel[i].position = OpenPosition[i] + (ClosePosition[i] * reverse);
        }

    }

    private void OnDrawGizmosSelected()
    {

        if (RecalcStartPos)
        {
            RecalcStartPos = false;
            CalcSchnipselPos();
        }

        if(RecalcEndPos)
        {
            RecalcEndPos = false;
            RecalcEndpos();
        }

        if (SetEndPos)
        {
            SetEndPos = false;
            SetEndPosition();
        }

        if (SetStartPos)
        {
            SetStartPos = false;
            SetStartPosition();
        }

        float reverse = 1 - CurrentState;

        // Editmode stops the preview from overwriting piece positions, so pieces can be dragged by
        // hand before SetEndPos or SetStartPos records them.
        if (!Editmode)
        {
            for (int i = 0; i < Schnipsel.Count; i++)
            {
                if (Schnipsel[i])
                {
                    Schnipsel[i].position = OpenPosition[i] + (ClosePosition[i] * reverse);
                }

            }
        }


    }



    /// <summary>
    /// Takes only the direct children, records their current world positions as the open layout and
    /// rolls new offsets for them.
    /// </summary>
    private void CalcSchnipselPos()
    {
        Schnipsel = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Schnipsel.Add(transform.GetChild(i).transform);
        }

        OpenPosition = new List<Vector3>();

        for (int i = 0; i < Schnipsel.Count; i++)
        {
            OpenPosition.Add(Schnipsel[i].position);
        }

        RecalcEndpos();
    }

    private void RecalcEndpos()
    {
        ClosePosition = new List<Vector3>();

        if (Relative)
        {
            for (int i = 0; i < Schnipsel.Count; i++)
            {
                ClosePosition.Add(new Vector3(UnityEngine.Random.Range(Displacement_Min.x, Displacement_Max.x), UnityEngine.Random.Range(Displacement_Min.y, Displacement_Max.y), UnityEngine.Random.Range(Displacement_Min.z, Displacement_Max.z)));
            }
        }
        else
        {
            for (int i = 0; i < Schnipsel.Count; i++)
            {
                // Adding the vector from the piece to the pivot makes the closed position the
                // gate's own position plus the random displacement, rather than each piece's open
                // position plus it.
                ClosePosition.Add(new Vector3(UnityEngine.Random.Range(Displacement_Min.x, Displacement_Max.x), UnityEngine.Random.Range(Displacement_Min.y, Displacement_Max.y), UnityEngine.Random.Range(Displacement_Min.z, Displacement_Max.z)) + (transform.position - OpenPosition[i]));
            }
        }

    }

    private void SetEndPosition()
    {
        ClosePosition = new List<Vector3>();

 
            for (int i = 0; i < Schnipsel.Count; i++)
            {
                ClosePosition.Add(Schnipsel[i].position-OpenPosition[i]);
            }
      

    }

    /// <summary>
    /// Offsets are kept, so the closed positions move along with the new open positions.
    /// </summary>
    private void SetStartPosition()
    {
        OpenPosition = new List<Vector3>();

        for (int i = 0; i < Schnipsel.Count; i++)
        {
            OpenPosition.Add(Schnipsel[i].position);
        }
    }

   
}
