using UnityEngine;

//this is a modifier script for other stuff, requiring a componnent instead of using layers.
public class IgnoreCollisionDamage : MonoBehaviour
{

}
