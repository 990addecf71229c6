/*
 * Defense item type that adds no behaviour to BasicItem.
 */
using UnityEngine;

public class DefenseCore : BasicItem
{

}
