/*
 * Tallies the player's medals over a fixed set of maps, which are looked up by their string table
 * names. Refresh reads each medal from ProgressStore and rewrites reusable text buffers for the
 * overall percentage and the bronze, silver and gold counts. The properties hand out those
 * buffers, so they show nothing and the percentage is 0 until Refresh has run.
 */
using System.Text;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;

namespace RetroRatRace.GameWorld
{
	// How many of the built-in timed maps have a bronze, silver and gold medal.
	class CompletionStatistics
	{
		private static readonly int[] MapNameIds = { 10488, 10464, 10479, 10474, 10525, 10500, 10511, 10550, 10553 };

		private float percentageComplete;
		/// <summary>
		/// The builders are cleared and refilled on each Refresh instead of being replaced. A
		/// caller holding one therefore sees the new text after the next Refresh.
		/// </summary>
		private StringBuilder percentageText = new StringBuilder(4);
		private StringBuilder bronzeText = new StringBuilder(5);
		private StringBuilder silverText = new StringBuilder(5);
		private StringBuilder goldText = new StringBuilder(5);

		public void Refresh()
		{
			int bronze = 0;
			int silver = 0;
			int gold = 0;
			foreach (int id in MapNameIds)
			{
				Medal medal = ProgressStore.Instance.GetMedal(Level.LevelId.First, StringTable.Get(id));
				// The checks are cumulative, so a medal at or above Gold adds to all three counts.
				if (medal >= Medal.Bronze)
				{
					bronze++;
				}
				if (medal >= Medal.Silver)
				{
					silver++;
				}
				if (medal >= Medal.Gold)
				{
					gold++;
				}
			}
			int total = MapNameIds.Length;
			// Each map can give three points. Example: 9 maps with 9 bronze, 4 silver and 1 gold
			// gives 14 / 27 ≈ 0.5185.
			percentageComplete = (bronze + silver + gold) / (3f * total);
			percentageText.Length = 0;
			// The cast cuts the fraction off, so 51.85 shows as "51".
			percentageText.Append((int)(percentageComplete * 100f));
			SetCount(bronzeText, bronze, total);
			SetCount(silverText, silver, total);
			SetCount(goldText, gold, total);
		}

		private static void SetCount(StringBuilder text, int count, int total)
		{
			text.Length = 0;
			// Example: a count of 4 over 9 maps gives "4/9".
			text.Append(count).Append('/').Append(total);
		}

		public float PercentageCompleteDecimal
		{
			get { return percentageComplete; }
		}

		public StringBuilder PercentageCompleteText
		{
			get { return percentageText; }
		}

		public StringBuilder BronzeCompleteText
		{
			get { return bronzeText; }
		}

		public StringBuilder SilverCompleteText
		{
			get { return silverText; }
		}

		public StringBuilder GoldCompleteText
		{
			get { return goldText; }
		}
	}
}
