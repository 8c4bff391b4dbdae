/*
 * Keeps per-level progress records in GameEngine.Instance.Progress through a lazily created
 * singleton. BuildKey makes every per-level key from a base table string, the level id, a
 * separator string and the lvlPl text, and counters go through Increment's read-add-write. Times
 * are stored multiplied by 100 and divided by 100 on read, and medals are stored by enum name.
 * Saving any medal above zero raises a global flag behind IsUnlocked, and the hint and sound
 * toggles are stored as 0 or 1.
 */
using System;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;

class ProgressStore
{
	private static ProgressStore storage;
	
	private string hiscoresTxt = StringTable.Get(8955);
	
	/// <summary>
	/// A time of 12.5 is written as 1250, and a stored 1250 reads back as 12.5.
	/// </summary>
	private float hiscoresMult = 100f;
	
	private string hiMedaTxt = StringTable.Get(8941);
	private string hiAttemptsTxt = StringTable.Get(8982);
	private string hiFailuresTxt = StringTable.Get(8990);
	private string hiRetriesTxt = StringTable.Get(8966);
	private string hiBestTxt = StringTable.Get(8974);
	private string hiPickupsTxt = StringTable.Get(9011);
	private string hiBonusTxt = StringTable.Get(8998);
	private string hiCombosTxt = StringTable.Get(9044);
	private string hiMilestonesTxt = StringTable.Get(9029);
	private string hiExistsTxt = StringTable.Get(9032);
	private string hintsTxt = StringTable.Get(9081);
	private string soundTxt = StringTable.Get(9068);
	
	private ProgressStore()
	{
	}
	
	public static ProgressStore Instance
	{
		get
		{
			if(storage == null) storage = new ProgressStore();
			
			return storage;
		}
	}
	
	public float GetScore(Level.LevelId level, string lvlPl)
	{
		return GameEngine.Instance.Progress.ReadInt(this.BuildKey(this.hiscoresTxt, level, lvlPl)) / this.hiscoresMult;
	}
	
	public void SetScore(Level.LevelId level, string lvlPl, float time)
	{
		GameEngine.Instance.Progress.Write(this.BuildKey(this.hiscoresTxt, level, lvlPl), (time * this.hiscoresMult).ToString(StringTable.Get(9092)), true);
	}
	
	public Medal GetMedal(Level.LevelId level, string lvlPl)
	{
		string text = GameEngine.Instance.Progress.ReadString(this.BuildKey(this.hiMedaTxt, level, lvlPl));

		// Any text that is not a defined Medal name maps to Medal.None, so Enum.Parse below only
		// receives valid names.
		if(!Enum.IsDefined(typeof(Medal), text))
		{
			return Medal.None;
		}
		else
		{
			return (Medal)Enum.Parse(typeof(Medal), text);
		}
	}
	
	public void SetMedal(Level.LevelId level, string lvlPl, Medal medal)
	{
		// Only medals whose numeric value is above zero raise the flag read by IsUnlocked, and
		// nothing in this class clears it once it is set.
		if((int)medal > 0)
		{
			GameEngine.Instance.Progress.Write(this.hiExistsTxt, 1, false);
		}
		
		GameEngine.Instance.Progress.Write(this.BuildKey(this.hiMedaTxt, level, lvlPl), medal.ToString(), true);
	}
	
	public void RecordAttempt(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiAttemptsTxt, level, lvlPl);
	}
	
	public void RecordFailure(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiFailuresTxt, level, lvlPl);
	}
	
	public void RecordRetry(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiRetriesTxt, level, lvlPl);
	}
	
	public void RecordBestScore(Level.LevelId level, string lvlPl, float time)
	{
		// Writes only while the stored value reads as 0, so the first recorded time is kept and
		// later calls change nothing.
		if(GameEngine.Instance.Progress.ReadInt(this.BuildKey(this.hiBestTxt, level, lvlPl)) == 0)
		{
			GameEngine.Instance.Progress.Write(this.BuildKey(this.hiBestTxt, level, lvlPl), (time * this.hiscoresMult).ToString(StringTable.Get(9092)), true);
		}
	}
	
	public void RecordPickup(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiPickupsTxt, level, lvlPl);
	}
	
	public void RecordBonus(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiBonusTxt, level, lvlPl);
	}
	
	public void RecordCombo(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiCombosTxt, level, lvlPl);
	}
	
	public void RecordMilestone(Level.LevelId level, string lvlPl)
	{
		this.Increment(this.hiMilestonesTxt, level, lvlPl);
	}
	
	public bool IsUnlocked
	{
		get
		{
			return GameEngine.Instance.Progress.ReadInt(this.hiExistsTxt, 0) != 0;
		}
	}
	
	public bool HintsEnabled
	{
		get
		{
			return GameEngine.Instance.Progress.ReadInt(this.hintsTxt, 0) != 0;
		}
		set
		{
			GameEngine.Instance.Progress.Write(this.hintsTxt, value ? 1 : 0, true);
		}
	}
	
	public bool SoundEnabled
	{
		get
		{
			// Sound defaults to on (1) when nothing is stored, while hints default to off (0).
			return GameEngine.Instance.Progress.ReadInt(this.soundTxt, 1) != 0;
		}
		set
		{
			GameEngine.Instance.Progress.Write(this.soundTxt, value ? 1 : 0, true);
		}
	}
	
	private string BuildKey(string baseTxt, Level.LevelId level, string lvlPl)
	{
		return baseTxt + level.ToString() + StringTable.Get(9094) + lvlPl;
	}
	
	private void Increment(string baseTxt, Level.LevelId level, string lvlPl)
	{
		// Reads the current count under the key and writes back one more, e.g. 3 becomes 4.
		GameEngine.Instance.Progress.Write(this.BuildKey(baseTxt, level, lvlPl), GameEngine.Instance.Progress.ReadInt(this.BuildKey(baseTxt, level, lvlPl)) + 1, true);
	}
}
