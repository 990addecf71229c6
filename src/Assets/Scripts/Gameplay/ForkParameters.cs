/// <summary>
/// Serializable group of five scale factors for a fork's power, speed, angular speed, lifetime and
/// life.
/// </summary>
[System.Serializable]
public struct ForkParameters
{
    public float ForkPowerScale;
    public float ForkSpeedScale;
    public float ForkAngularSpeedScale;
    public float ForkLifetimeScale;
    public float ForkLifeScale;
}
