/// <summary>
/// Groups float constants into five nested classes of numbered values, all const and so copied into
/// each reading site at compile time.
/// </summary>
internal class TuningConstants
{
	public class SpeedTuning
	{
		public const float Value01 = 7f;
		public const float Value02 = 7.25f;
		public const float Value03 = 6.2999997f;
		public const float Value04 = 10f;
		public const float Value05 = 11f;
		public const float Value06 = 0.1f;
		public const float Value07 = 0.01f;
		public const float Value08 = 4f;
		public const float Value09 = 2f;
		public const float Value10 = 1f;
		public const float Value11 = 0.04f;
		public const float Value12 = 0.03f;
		public const float Value13 = 0.65f;
		public const float Value14 = 0.02f;
		public const float Value15 = 0.4f;
		public const float Value16 = 0.3f;
		public const float Value17 = 0.025f;
		public const float Value18 = 0.02f;
		public const float Value19 = 1f;
		public const float Value20 = 0.05f;
		public const float Value21 = 0.5f;
		public const float Value22 = 6f;
		public const float Value23 = 6f;
		public const float Value24 = 0.6f;
		public const float Value25 = 0.4f;
		/// <summary>
		/// Private, unlike the rest, so only code inside SpeedTuning can read it.
		/// </summary>
		private const float Value26 = 0.45f;

		/// <summary>
		/// Computed by the compiler as the float nearest to 1/27, about 0.037.
		/// </summary>
		public const float Value27 = 1f / 27f;
		public const float Value28 = 0.1f;
	}

	/// <summary>
	/// Value04 here (0.98) equals FixedValues.Tuning14, but the two are separate and do not track
	/// each other.
	/// </summary>
	public class ControlTuning
	{
		public const float Value01 = 5f;
		public const float Value02 = 0.75f;
		public const float Value03 = 45f;
		public const float Value04 = 0.98f;
		public const float Value05 = 0.5f;
		public const float Value06 = 0.35f;
		public const float Value07 = 1.25f;
		public const float Value08 = 1.5f;
		public const float Value09 = 2f;
	}

	public class SteeringTuning
	{
		public const float Value01 = 0.5f;
		public const float Value02 = 1000f;
		public const float Value03 = 1.25f;
	}

	public class BrakeTuning
	{
		public const float Value01 = 0.15f;
		public const float Value02 = 0.5f;
	}

	public class ThrottleTuning
	{
		public const float Value01 = 0.6f;
		public const float Value02 = 0.1f;
		public const float Value03 = 0.3f;
		public const float Value04 = 1f;
		public const float Value05 = 1f;
		public const float Value06 = 1.5f;
	}
}
