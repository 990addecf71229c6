/*
 * Drives a gradient colour from a 0–100 value that steps toward a target on each physics tick, and
 * can bounce between the two ends when pulsing. Start fills any unassigned Image, RawImage, Text
 * or SpriteRenderer reference from the same object. FixedUpdate then moves Value, and UpdateSprite
 * applies the gradient colour at Value scaled to 0–1 to every assigned target. SetTargetvalue lets
 * other code or UI events change the destination.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorFader : MonoBehaviour
{
    [Range(0, 100)]
    public float Value;
    [Range(0, 10)]
    public float Speed;
    [Range(0, 100)]
    public float TargetValue;
    public Gradient ColorGradient;
    public Image UIImage;
    public Text UIText;
    public RawImage UIRawImage;
    public SpriteRenderer sprite;
    public bool Pulse;
    // Start is called before the first frame update
    void Start()
    {
        if (!UIImage)
            UIImage = GetComponent<Image>();

        if (!UIRawImage)
            UIRawImage = GetComponent<RawImage>();
        if (!UIText)
            UIText = GetComponent<Text>();
        if (!sprite)
            sprite = GetComponent<SpriteRenderer>();
    }
    void OnDrawGizmosSelected()
    {
        if (!UIImage)
            UIImage = GetComponent<Image>();
        if (UIRawImage)
            UIRawImage.color = ColorGradient.Evaluate(Value);
        if (UIText)
            UIText.color = ColorGradient.Evaluate(Value);
        if (sprite)
            sprite.color = ColorGradient.Evaluate(Value);
        // While the object is selected in the editor, each gizmo redraw also steps Value toward
        // TargetValue, so the fade can be previewed.
        Value = Mathf.MoveTowards(Value, TargetValue, Speed);
        UpdateSprite(Value * 0.01f); ;
    }
    void FixedUpdate()
    {
        // Speed is the largest change per tick, so with Speed 2 a fade from 0 to 100 takes 50
        // fixed steps.
        Value = Mathf.MoveTowards(Value, TargetValue, Speed);
        if (Pulse)
        {
            // The thresholds 1 and 99 sit just inside the ends, so a pulse reverses even if Value
            // stops just short of 0 or 100.
            if (Value <= 1)
            {
                TargetValue = 100;
            }
            if (Value >= 99)
            {
                TargetValue = 0;
            }
        }
        // Gradient.Evaluate expects 0–1, so a Value of 50 becomes 0.5.
        UpdateSprite(Value * 0.01f); ;
    }
    public void UpdateSprite(float gradientvalue)
    {
        if (UIImage)
            UIImage.color = ColorGradient.Evaluate(gradientvalue);

        if (UIRawImage)
            UIRawImage.color = ColorGradient.Evaluate(gradientvalue);
        if (UIText)
            UIText.color = ColorGradient.Evaluate(gradientvalue);
        if (sprite)
            sprite.color = ColorGradient.Evaluate(gradientvalue);
    }

    public void SetTargetvalue(float Value)
    {
        TargetValue = Value;
    }
}
