using UnityEngine;

/// <summary>Holds the game's cursors; a cursor is set with its hotspot at the texture's centre.</summary>
public class CursorManager : MonoBehaviour
{
    public static CursorManager Instance { get; private set; }

    public Texture2D _NormalCursor;
    public Texture2D _HoverCursor;

    private void Awake()
    {
        Instance = this;
        _SetCurserCenter(_NormalCursor);
    }

    public static void _SetCurserCenter(Texture2D cursor)
    {
        Vector2 hotspot = cursor ? new Vector2(cursor.width / 2f, cursor.height / 2f) : Vector2.zero;
        Cursor.SetCursor(cursor, hotspot, CursorMode.Auto);
    }
}
