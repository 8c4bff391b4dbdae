/// <summary>
/// Exposes fixed numbers as read-only float properties, and each getter returns a literal, so no
/// value can change while the program runs. Most are static and read as FixedValues.Name. Tuning01
/// to Tuning20 are instance properties reached through FixedValues.Instance, a lazily created
/// object that holds no state of its own. Several properties return the same literal, such as
/// Setting06 and Setting07 both returning 15, yet each is separate, so editing one getter changes
/// only the code that reads that property.
/// </summary>
internal class FixedValues
{
    /// <summary>
    /// Null until Instance is first read; only callers of the Tuning properties need it, since
    /// every other property is static.
    /// </summary>
    private static FixedValues instance = null;

    /// <summary>
    /// Private, so the only instance is the one Instance creates.
    /// </summary>
    private FixedValues()
    { }

    public static FixedValues Instance
    {
        get
        {
            // Creates the object on first access and returns the same one on every later access.
            if (instance == null)
            {
                instance = new FixedValues();
            }
            return instance;
        }
    }

    /// <summary>
    /// Static, as are all properties down to TrailDropBaseSize, so they are read without going
    /// through Instance.
    /// </summary>
    public static float ViewMargin
    {
        get { return 50f; }
    }

    public static float Setting02
    {
        get { return 12f; }
    }

    public static float Setting03
    {
        get { return 16f; }
    }

    public static float Setting04
    {
        get { return 2f; }
    }

    public static float Setting05
    {
        get { return 10f; }
    }

    public static float Setting06
    {
        get { return 15f; }
    }

    public static float Setting07
    {
        get { return 15f; }
    }

    public static float Setting08
    {
        get { return 25f; }
    }

    public static float Setting09
    {
        get { return 70f; }
    }

    public static float Setting10
    {
        get { return 80f; }
    }

    public static float Setting11
    {
        get { return 6.5f; }
    }

    public static float Setting12
    {
        get { return 20f; }
    }

    public static float Setting13
    {
        get { return 30f; }
    }

    public static float Setting14
    {
        get { return 25f; }
    }

    public static float Setting15
    {
        get { return 35f; }
    }

    public static float Setting16
    {
        get { return 6.5f; }
    }

    public static float Setting17
    {
        get { return 12f; }
    }

    public static float Setting18
    {
        get { return 18f; }
    }

    public static float Setting19
    {
        get { return 50f; }
    }

    public static float Setting20
    {
        get { return 35f; }
    }

    public static float Setting21
    {
        get { return 30f; }
    }

    public static float Setting22
    {
        get { return 25f; }
    }

    public static float Setting23
    {
        get { return 11f; }
    }

    public static float Setting24
    {
        get { return 15f; }
    }

    public static float Setting25
    {
        get { return 25f; }
    }

    public static float Setting26
    {
        get { return 50f; }
    }

    public static float Setting27
    {
        get { return 10f; }
    }

    public static float Setting28
    {
        get { return 12.5f; }
    }

    public static float Setting29
    {
        get { return 10f; }
    }

    public static float Setting30
    {
        get { return 12.5f; }
    }

    public static float Setting31
    {
        get { return 50f; }
    }

    public static float Setting32
    {
        get { return 62.5f; }
    }

    public static float Setting33
    {
        get { return 10f; }
    }

    public static float Setting34
    {
        get { return 10f; }
    }

    public static float Setting35
    {
        get { return 12f; }
    }

    public static float Setting36
    {
        get { return 12f; }
    }

    /// <summary>
    /// Returns 8, while SliderCornerSize below returns 9; the two are independent literals, so
    /// changing one leaves the other as it is.
    /// </summary>
    public static float SliderLineWidth
    {
        get { return 8f; }
    }

    public static float SliderCornerSize
    {
        get { return 9f; }
    }

    public static float Setting39
    {
        get { return 23f; }
    }

    public static float TrailDropBaseSize
    {
        get { return 1.5f; }
    }

    /// <summary>
    /// From here to the end every property is an instance member, so a caller must write
    /// FixedValues.Instance.Tuning01 rather than FixedValues.Tuning01.
    /// </summary>
    public float Tuning01
    {
        get { return 13f; }
    }

    public float Tuning02
    {
        get { return 12f; }
    }

    public float Tuning03
    {
        get { return 11f; }
    }

    public float Tuning04
    {
        get { return 12f; }
    }

    public float Tuning05
    {
        get { return 12f; }
    }

    public float Tuning06
    {
        get { return 11f; }
    }

    public float Tuning07
    {
        get { return 10f; }
    }

    public float Tuning08
    {
        get { return 11f; }
    }

    public float Tuning09
    {
        get { return 15f; }
    }

    /// <summary>
    /// Tuning12, Tuning16 and Tuning20 all return 1.005, while this one returns 1.00175; each is
    /// its own getter, so changing one does not change the others.
    /// </summary>
    public float Tuning10
    {
        get { return 1.00175f; }
    }

    public float Tuning11
    {
        get { return 12f; }
    }

    public float Tuning12
    {
        get { return 1.005f; }
    }

    public float Tuning13
    {
        get { return 20f; }
    }

    public float Tuning14
    {
        get { return 0.98f; }
    }

    public float Tuning15
    {
        get { return 10f; }
    }

    public float Tuning16
    {
        get { return 1.005f; }
    }

    public float Tuning17
    {
        get { return 20f; }
    }

    public float Tuning18
    {
        get { return 0.995f; }
    }

    public float Tuning19
    {
        get { return 20f; }
    }

    public float Tuning20
    {
        get { return 1.005f; }
    }
}
