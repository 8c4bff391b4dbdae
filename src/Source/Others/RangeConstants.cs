/// <summary>
/// Groups float constants into five nested classes whose members are all const, so the compiler
/// copies each value into every place that reads it. Several members repeat a value, such as
/// RangeTuning.Value01 and Value03 both being 100, but each is a separate constant that can be
/// changed alone.
/// </summary>
internal class RangeConstants
{
    public class RangeTuning
    {
        public const float Value01 = 100f;
        public const float Value02 = 2f;
        public const float Value03 = 100f;
        public const float Value04 = 2f;
    }

    public class PercentTuning
    {
        public const float Value01 = 25f;
        public const float Value02 = 75f;
        public const float Value03 = 50f;
        public const float Value04 = 25f;
        public const float Value05 = 5f;
        public const float Value06 = 50f;
        public const float Value07 = 50f;
        public const float Value08 = 100f;
    }

    public class DistanceTuning
    {
        public const float Value01 = 75f;
        public const float Value02 = 15f;
        public const float Value03 = 35f;
        public const float Value04 = 55f;
        public const float Value05 = 75f;
    }

    public class ThresholdTuning
    {
        public const float Value01 = 35f;
        public const float Value02 = 60f;
    }

    public class LimitTuning
    {
        public const float Value01 = 70f;
        public const float Value02 = 100f;
        public const float Value03 = 40f;
    }
}
