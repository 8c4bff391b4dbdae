/*
 * Behaviour states for RatController. Each is a lazily created singleton with no per-rat fields,
 * so transition progress lives in the controller's Progress meter. Reset enters Intro, which tilts
 * the view in and hands off to Play, and Begin moves Play to Results, which pulls the rat onto the
 * pickup and starts the next level. Celebrate enters Exit and BeginDefeat enters Spin; both drift
 * the rat and then reach Defeat, directly or after AwaitInput sees a button. Defeat tilts the view
 * out and restarts the level.
 */
using System;

/// <summary>
/// Each state steps and draws the rat and answers input, pause, results and mode queries; slider is
/// the controller being driven.
/// </summary>
abstract class RatState
{
	public abstract void Update(RatController slider, float elapsedSec, bool crossing);
	public abstract void Draw(RatController slider, IRenderContext cd, IMeshWriter writer);
	
	public abstract bool AllowsInput(RatController slider);
	
	public abstract bool IsInteractive
	{
		get;
	}
	
	public abstract bool AllowsPause(RatController slider);
	
	public abstract bool ShowsResults(RatController slider);
	
	public abstract int Mode(RatController slider);
	
	/// <summary>
	/// Delegates to SetState, so entering the current state again does nothing.
	/// </summary>
	protected void Transition(RatController slider, RatState next)
	{
		slider.SetState(next);
	}
}

class PlayState : RatState
{
	private static PlayState playIt;
	
	public static PlayState Instance
	{
		get
		{
			if(playIt == null) playIt = new PlayState();
			
			return playIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		// The session timer advances only while the rat is away from exactly (0, 0), where Reset
		// leaves it, so it starts with the first movement.
		if(slider.Position.X != 0f || slider.Position.Y != 0f)
		{
			GameSession.Instance.AdvanceTimer();
		}
		
		// Move sets this frame's velocity before Tick applies it.
		slider.Move(crossing, true);
		slider.Tick(elapsedSec);
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
		slider.DrawBody(writer);
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return true;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return true;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return true;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
}

class ResultsState : RatState
{
	static ResultsState resultsIt;
	
	public static ResultsState Instance
	{
		get
		{
			if(resultsIt == null) resultsIt = new ResultsState();
			
			return resultsIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		slider.Move(crossing, false);
		slider.Tick(elapsedSec);
		// Runs after Tick, so the pull toward the pickup overrides the move Tick just made.
		slider.ClampToTarget();
		
		// At 0.025 per step the transition takes 40 steps, while the tilt eases from 0 to 90.
		slider.Progress.Value += 0.025f;
		slider.Progress.CycleType = BonusMeter.TweenMode.ONE_TO_ZERO;
		
		GameSession.Instance.Renderer.Tilt = slider.Progress.LerpEased(0f, 90f);

		// When the meter reads exactly 1, the next level starts with the stored result, title and
		// subtitle.
		if(slider.Progress.Value == 1f)
		{
			GameSession.Instance.StartLevel(false, slider.Result, slider.Title, slider.Subtitle);
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
		slider.DrawBody(writer);
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return false;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return true;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
}

class IntroState : RatState
{
	static IntroState introIt;
	
	public static IntroState Instance
	{
		get
		{
			if(introIt == null) introIt = new IntroState();
			
			return introIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		slider.Move(crossing, false);
		slider.Tick(elapsedSec);
		
		// Half the Results rate, so the intro takes 80 steps while the tilt eases from Reset's
		// -500 to 0.
		slider.Progress.Value += 0.0125f;
		slider.Progress.CycleType = BonusMeter.TweenMode.ZERO_TO_ONE;
		
		GameSession.Instance.Renderer.Tilt = slider.Progress.LerpEased(-500f, 0f);
		
		if(slider.Progress.Value == 1f)
		{
			// Entering PlayState makes the rat interactive, so Begin and the glow ring take effect
			// from here on.
			this.Transition(slider, PlayState.Instance);
			
			GameSession.Instance.CompleteLevel();
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
		slider.DrawBody(writer);
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return false;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return false;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
}

class ExitState : RatState
{
	static ExitState exitIt;
	
	public static ExitState Instance
	{
		get
		{
			if(exitIt == null) exitIt = new ExitState();
			
			return exitIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		// Advance and Damp replace Move and Tick, so the rat drifts with no steering, sound or
		// mesh update, and Draw is empty.
		slider.Advance();
		slider.Damp(0.025f);
		
		// At 1/60 per step, 60 steps pass before EnterNextState(false).
		float switchSpeed = 60f;
		
		float switchSpeedInSec = 1f / switchSpeed;
		
		slider.Progress.Value += switchSpeedInSec;
		
		if(slider.Progress.Value == 1f)
		{
			slider.EnterNextState(false);
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return false;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return true;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
}

class DefeatState : RatState
{
	static DefeatState defeatIt;
	
	public static DefeatState Instance
	{
		get
		{
			if(defeatIt == null) defeatIt = new DefeatState();
			
			return defeatIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		slider.Progress.Value += 0.025f;
		slider.Progress.CycleType = BonusMeter.TweenMode.ONE_TO_ZERO;
		
		// Eases from 0 to -500, the tilt that Reset and IntroState start from.
		GameSession.Instance.Renderer.Tilt = slider.Progress.LerpEased(0f, -500f);
		
		if(slider.Progress.Value == 1f)
		{
			this.OnFinished(slider);
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return false;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return false;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
	
	/// <summary>
	/// Overridable end of the defeat fade; the base version restarts the level.
	/// </summary>
	protected virtual void OnFinished(RatController slider)
	{
		GameSession.Instance.RestartLevel();
	}
}

class SpinState : RatState
{
	static SpinState spinIt;
	
	public static SpinState Instance
	{
		get
		{
			if(spinIt == null) spinIt = new SpinState();
			
			return spinIt;
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		slider.Advance();
		slider.Damp(0.02f);
		
		// At 1/105 per step, about 105 steps pass before EnterNextState(true).
		float switchSpeed = 105f;
		
		float switchSpeedInSec = 1f / switchSpeed;
		
		slider.Progress.Value += switchSpeedInSec;
		
		if(slider.Progress.Value == 1f)
		{
			slider.EnterNextState(true);
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
	}
	
	public override bool AllowsInput(RatController slider)
	{
		// SpinProgress doubles the meter, so input is allowed up to a meter of 0.25 and pause up
		// to 0.5.
		return this.SpinProgress(slider) <= 0.5f;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return this.SpinProgress(slider) <= 1f;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		return false;
	}
	
	public override int Mode(RatController slider)
	{
		return 0;
	}
	
	private float SpinRate
	{
		get
		{
			return 2f;
		}
	}
	
	private float SpinProgress(RatController slider)
	{
		return this.SpinRate * slider.Progress.Value;
	}
}

class AwaitInputState : RatState
{
	static AwaitInputState awaitIt;
	
	public static AwaitInputState Instance
	{
		get
		{
			if(awaitIt == null) awaitIt = new AwaitInputState();
			
			return awaitIt;
		}
	}
	
	/// <summary>
	/// True when either stats check for id 0 passes or Enter, A, B, X or Y is down. EnterNextState
	/// also reads it, to skip this state when a button is already held.
	/// </summary>
	public static bool ButtonHeld
	{
		get
		{
			IPlayerStats stats = GameEngine.Instance.GameSurface;
			
			return stats.IsUnlocked(0u) || stats.HasItem(0u) || stats.IsButtonDown(ButtonCode.Enter) || stats.IsButtonDown(ButtonCode.ButtonA) || stats.IsButtonDown(ButtonCode.ButtonB) || stats.IsButtonDown(ButtonCode.ButtonX) || stats.IsButtonDown(ButtonCode.ButtonY);
		}
	}
	
	public override void Update(RatController slider, float elapsedSec, bool crossing)
	{
		// Nothing moves here; the state only waits for ButtonHeld before going to DefeatState.
		if(ButtonHeld)
		{
			this.Transition(slider, DefeatState.Instance);
		}
	}
	
	public override void Draw(RatController slider, IRenderContext cd, IMeshWriter writer)
	{
	}
	
	public override bool AllowsInput(RatController slider)
	{
		return false;
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	
	public override bool AllowsPause(RatController slider)
	{
		return false;
	}
	
	public override bool ShowsResults(RatController slider)
	{
		// The only state that reports ShowsResults true, and the only one with Mode 2 rather than
		// 0.
		return true;
	}
	
	public override int Mode(RatController slider)
	{
		return 2;
	}
}
