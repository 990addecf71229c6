/*
 * Holds a list of chandelier components assigned in the inspector and has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Physics_Chandelier_Root : MonoBehaviour
{
    public List<Physics_Chandelier> Physics_ChandelierList;
}
