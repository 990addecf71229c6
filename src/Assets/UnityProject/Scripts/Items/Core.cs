/*
 * Item type that adds no behaviour to BasicItem.
 */
using UnityEngine;

public class Core : BasicItem
{

}
