/// <summary>
/// Medal data of a platform without medals: nothing earned, nothing set
/// </summary>
internal class NullEntry : IMedalData
{
    /// <summary>
    /// Every flag is false, so callers see no medal earned and no state set.
    /// </summary>
    public bool HasGold { get { return false; } }
    public bool HasSilver { get { return false; } }
    public bool HasBronze { get { return false; } }
    public bool HasPlatinum { get { return false; } }
    public bool IsEarned { get { return false; } }
    /// <summary>
    /// Every number is 0, so any time, score or ratio read from this entry is 0 as well; code that
    /// divides by one of them must handle that.
    /// </summary>
    public float TimeLimit { get { return 0f; } }
    public float ParTime { get { return 0f; } }
    public float BestTime { get { return 0f; } }
    public float Score { get { return 0f; } }
    public float ScoreTarget { get { return 0f; } }
    public float Multiplier { get { return 0f; } }
    public float Bonus { get { return 0f; } }
    public float Penalty { get { return 0f; } }
    public float Threshold { get { return 0f; } }
    public float Ratio { get { return 0f; } }
    public bool IsNew { get { return false; } }
    public bool IsCompleted { get { return false; } }
    public bool IsLocked { get { return false; } }
    public bool IsFlagged { get { return false; } }
    public bool IsShown { get { return false; } }
    public bool IsHidden { get { return false; } }
    public bool IsSelected { get { return false; } }
    public bool IsAnimated { get { return false; } }
    public bool IsDone { get { return false; } }
}
