/*
 * Entries fetched from StringTable by number are checked against the code that reads them. The
 * entries are names that Enum.Parse must accept, format strings filled under the invariant
 * culture, a number format whose output int.Parse must read, a newline separator, and a set of map
 * and asset names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

// The embedded string table: well formed, and its values fit the code that reads them.
public class StringTableTests
{
	[Fact]
	public void EnumDefaultsParse()
	{
		Assert.Equal(GameEntity.SwitchStates.On, Enum.Parse(typeof(GameEntity.SwitchStates), StringTable.Get(8209)));
		Assert.Equal(GameEntity.SwitchStates.Off, Enum.Parse(typeof(GameEntity.SwitchStates), StringTable.Get(8242)));
		Assert.Equal(SimpleEngineDotNet.Colors.Cyan, Enum.Parse(typeof(SimpleEngineDotNet.Colors), StringTable.Get(11787)));
		Assert.Equal(RetroRatRace.GameWorld.Entities.PreResultsReward.PreResultsEffects.None, Enum.Parse(typeof(RetroRatRace.GameWorld.Entities.PreResultsReward.PreResultsEffects), StringTable.Get(11979)));
		Assert.Equal(SignalConverter.SignalConverterType.NoChange, Enum.Parse(typeof(SignalConverter.SignalConverterType), StringTable.Get(8312)));
	}

	[Fact]
	public void FormatsTakeTheirArgumentsAndSeparatorsFitTheirReaders()
	{
		CultureInfo invariant = CultureInfo.InvariantCulture;
		Assert.Equal("12.35", string.Format(invariant, StringTable.Get(10632), 12.345f));
		Assert.Contains("7.50", string.Format(invariant, StringTable.Get(8843), 7.5f));
		Assert.Contains("7.50", string.Format(invariant, StringTable.Get(8892), 7.5f));
		Assert.Contains("5.0", string.Format(invariant, StringTable.Get(3198), 3f, 4f, 5f));
		// 12.34f × 100f rounds to the float 1234, and the format must print it with no decimal
		// point or group separator for int.Parse to accept it.
		Assert.Equal(1234, int.Parse((12.34f * 100f).ToString(StringTable.Get(9092), invariant)));
		Assert.Equal("\n", StringTable.Get(14472));
	}

	[Fact]
	public void MapAndAssetNamesAreDistinctFileNames()
	{
		int[] ids = { 10451, 10488, 10464, 10479, 10474, 10525, 10500, 10511, 10550, 10553, 2593, 2645, 2652, 2668, 2677, 2710, 2714,
			2688, 2697, 2740, 2750, 2725, 2720, 2772, 2759, 2809, 2834, 2828 };
		HashSet<string> names = new HashSet<string>();
		foreach (int id in ids)
		{
			string name = StringTable.Get(id);
			// A name must be non-empty and hold no dot and no character invalid in a file name.
			// HashSet.Add returns false on a repeat, which fails the next check.
			Assert.True(name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOf('.') < 0, "bad file name " + name);
			Assert.True(names.Add(name), "repeated name " + name);
		}
	}
}
