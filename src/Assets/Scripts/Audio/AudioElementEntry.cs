/// <summary>
/// Ten audio slot identifiers: one UI entry followed by nine numbered sounds.
/// </summary>
public enum AudioElementEntry
{
    UI_1,
    Sound_2,
    Sound_3,
    Sound_4,
    Sound_5,
    Sound_6,
    Sound_7,
    Sound_8,
    Sound_9,
    Sound_10
}
