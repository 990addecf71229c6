/*
 * Shows a random sprite from the list each time the object is enabled. The list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomSprite : MonoBehaviour
{
    public List<Sprite> sprites;
    public SpriteRenderer spriterenderer;

    private void OnEnable()
    {
        spriterenderer.sprite = sprites[Random.Range(0, sprites.Count)];
    }
}
