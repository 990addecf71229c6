/*
 * Item subtype that gemstone slots and previews cast selected items to.
 */
using UnityEngine;

public class Gemstone : BasicItem
{

}
