/*
 * Drives the player rat: its position, velocity, heading and flip, its body and ring meshes, and
 * the trails, streaks, sound loop and bursts that follow its motion. Step advances the ground
 * glimmer and hands control to the current RatState, which calls back into Move, Tick, Advance,
 * Damp and ClampToTarget and drives the shared Progress meter. Reset must run before Step or
 * Render, because the state starts null and Reset both builds the meshes and enters IntroState.
 * Collide, Celebrate, BeginDefeat and Begin reshape velocity, spawn effects and switch state.
 */
using System;
using System.Linq;
using RetroRatRace.GameWorld.Entities.PreResultsReward;

class RatController
{
	public static float Size
	{
		get
		{
			return 7f;
		}
	}
	
	public static float ImpulseStrength
	{
		get
		{
			return 7.25f;
		}
	}
	
	public static float ContactRadius
	{
		get
		{
			return 6.3f;
		}
	}
	
	RatState state;
	
	Vector ratPos;
	Vector velocity;
	
	Mesh ratModel , groundModel;
	
	const uint SHIFT_NONE = 0;
	const uint SHIFT_UP = 1;
	const uint SHIFT_LEFT = 2;
	const uint SHIFT_RIGHT = 3;
	
	float turnSpeed;
	float lunge;
	
	Level.LevelId? lastResult;
	PreResultsEffects lastEffect;
	LevelNode lastPickup;
	
	/// <summary>
	/// Lockout set by Collide to at most 1 after a non-forward hit. While it is at least 0.1, Move
	/// ignores input; Tick lowers it by 0.037037037 per call, so a value of 1 is gone after about
	/// 27 calls.
	/// </summary>
	float rampageTimer;
	float rampageAngle;
	
	Glimmer ground = new Glimmer();
	Accumulator heading = new Accumulator(0f);
	Accumulator flipAngle = new Accumulator(0f);
	ManeuverPlanner planner = new ManeuverPlanner();
	string title = "";
	string subtitle = "";
	BonusMeter progress = new BonusMeter(0f);
	
	/// <summary>
	/// Builds eleven outline vertices scaled by Size, e.g. vertex 0 at (-0.9 × 7, 0.7 × 7) = (-6.3,
	/// 4.9), and eleven outline edges. Points 11 to 14 are joined in pairs by two more edges. Move
	/// spawns streaks between points 0 to 3, and scatterShards walks every edge and vertex.
	/// </summary>
	public static Mesh CreateBodyShape()
	{
		Mesh v = new Mesh();
		
		uint n;
		float x;
		uint t;
		float w;
		
		n = 0u;
		x = FixedValues.Setting03;
		t = 1u;
		w = FixedValues.Setting02;
		
		v.AddVertex(new Vertex(-0.9f * RatController.Size, 0.7f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(-0.4f * RatController.Size, 1.1f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0.4f * RatController.Size, 1.1f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0.9f * RatController.Size, 0.7f * RatController.Size, 0f, n, x));
		
		v.AddVertex(new Vertex(-0.9f * RatController.Size, 0.4f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0.9f * RatController.Size, 0.4f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(-0.4f * RatController.Size, -0.2f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0.4f * RatController.Size, -0.2f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(-0.5f * RatController.Size, -0.4f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0.5f * RatController.Size, -0.4f * RatController.Size, 0f, n, x));
		v.AddVertex(new Vertex(0f * RatController.Size, -1.15f * RatController.Size, 0f, n, x));
		
		v.AddVertex(new FloatCommandBase(-0.15f * RatController.Size, -0.6f * RatController.Size, 0f));
		v.AddVertex(new FloatCommandBase(-0.05f * RatController.Size, -0.8f * RatController.Size, 0f));
		
		v.AddVertex(new FloatCommandBase(0.15f * RatController.Size, -0.6f * RatController.Size, 0f));
		v.AddVertex(new FloatCommandBase(0.05f * RatController.Size, -0.8f * RatController.Size, 0f));
		
		v.AddEdge(new Edge(0u, 1u, t, w));
		v.AddEdge(new Edge(1u, 2u, 6u, w));
		v.AddEdge(new Edge(2u, 3u, t, w));
		v.AddEdge(new Edge(0u, 4u, t, w));
		v.AddEdge(new Edge(4u, 6u, t, w));
		v.AddEdge(new Edge(3u, 5u, t, w));
		v.AddEdge(new Edge(5u, 7u, t, w));
		v.AddEdge(new Edge(6u, 8u, t, w));
		v.AddEdge(new Edge(8u, 10u, t, w));
		v.AddEdge(new Edge(7u, 9u, t, w));
		v.AddEdge(new Edge(9u, 10u, t, w));
		
		v.AddEdge(new Edge(11u, 12u, 7u, FixedValues.Setting04));
		v.AddEdge(new Edge(13u, 14u, 7u, FixedValues.Setting04));
		
		return v;
	}
	
	/// <summary>
	/// Creates eight points whose first argument steps by 45 from -22.5 (-180/8 + i × 360/8). Each
	/// point links to the next, and the last wraps to index 0 to close the ring.
	/// </summary>
	public static Mesh CreateRingShape()
	{
		Mesh gro = new Mesh();
		
		const uint v = 8u;
		
		for(uint i = 0; i < v; i++)
		{
			gro.AddVertex(new FloatCommandBase(-180f / v + i * 360f / v, 1f));
		}
		
		for(uint i = 0; i < v; i++)
		{
			uint connTo = i+1;
			
			if(connTo >= v) connTo = 0;
			
			gro.AddEdge(new ColoredLink(i, connTo, 1u, FixedValues.Setting05, new Rgba(0, 255, 255, 255)));
		}
		
		return gro;
	}
	
	public Level.LevelId Result
	{
		get
		{
			// Reads the nullable directly, so it throws InvalidOperationException until Begin has
			// stored a result.
			return lastResult.Value;
		}
	}
	
	public string Title
	{
		get
		{
			return title;
		}
	}
	
	public string Subtitle
	{
		get
		{
			return subtitle;
		}
	}
	
	public PreResultsEffects Effects
	{
		get
		{
			return lastEffect;
		}
	}
	
	public BonusMeter Progress
	{
		get
		{
			return this.progress;
		}
	}
	
	public void SetState(RatState newState)
	{
		if(this.state == newState) return;

		this.state = newState;
	}
	
	public RatState State
	{
		get
		{
			return state;
		}
	}
	
	/// <summary>
	/// Puts the rat at the origin at rest and clears lunge, flip, lockout, titles, effects and
	/// Progress before entering IntroState. robotSpeed always sets the planner zoom, but it becomes
	/// the heading only on the first call, when the body mesh is created; later calls keep the old
	/// heading and glimmer phase.
	/// </summary>
	public void Reset(float robotSpeed)
	{
		this.ratPos.X = 0f;
		this.ratPos.Y = 0f;
		this.velocity.X = 0f;
		this.velocity.Y = 0f;
		this.turnSpeed = 0f;
		this.flipAngle.Angle = 0f;
		this.planner.SetZoom(robotSpeed);
		this.lunge = 0f;
		
		if(this.ratModel == null)
		{
			this.ratModel = CreateBodyShape();
			this.heading.Angle = robotSpeed;
		}
		
		if(this.groundModel == null)
		{
			this.groundModel = CreateRingShape();
			this.ground.Phase = 0f;
		}
		
		GameSession.Instance.Renderer.Tilt = -500f;
		
		title = "";
		subtitle = "";
		lastEffect = PreResultsEffects.None;
		
		this.progress.Value = 0f;
		
		this.lastPickup = null;
		
		this.SetState(IntroState.Instance);
		
		this.rampageTimer = 0f;
		this.rampageAngle = 0f;
	}
	
	public bool HasVelocity
	{
		get
		{
			return Velocity.X != 0f || Velocity.Y != 0f;
		}
	}
	
	public void Step(float elapsedSeconds, bool crossing)
	{
		this.ground.Phase += 0.025f;

		this.state.Update(this, elapsedSeconds, crossing);
	}
	
	public void Render(IRenderContext cd, ISpriteBatch batch, IMeshWriter writer)
	{
		this.state.Draw(this, cd, writer);
	}
	
	public bool AcceptsInput
	{
		get
		{
			return state.AllowsInput(this);
		}
	}
	
	public bool IsInteractive
	{
		get
		{
			return this.state.IsInteractive;
		}
	}
	
	public bool AllowsPause
	{
		get
		{
			return state.AllowsPause(this);
		}
	}
	
	public bool ShowsResults
	{
		get
		{
			return this.state.ShowsResults(this);
		}
	}
	
	public int Mode
	{
		get
		{
			return this.state.Mode(this);
		}
	}
	
	public Vector Position
	{
		get
		{
			return this.ratPos;
		}
	}
	
	public void Advance()
	{
		this.ratPos.Add(this.velocity);
	}

	public Vector Velocity
	{
		get
		{
			return this.velocity;
		}
	}
	
	public void Damp(float sec)
	{
		this.velocity.Decay(sec);
	}
	
	/// <summary>
	/// Runs one input-driven frame. During the lockout, velocity only decays. Otherwise the rat
	/// brakes when the planner is blocked, lunges when there is lookahead, or eases off the lunge.
	/// With atStart false, as Intro and Results pass, only easing off can run, and steering always
	/// runs last.
	/// </summary>
	public void Move(bool fwd, bool atStart = true)
	{
		if(this.rampageTimer >= 0.1f)
		{
			this.velocity.Decay(0.02f);
			this.ground.Phase = 1f;
		}
		else
		{
			this.planner.SetFollow(fwd);
			
			if(this.planner.IsBlocked && atStart)
			{
				this.halfShiftRubberBand();
			}
			else if(this.planner.LookaheadDistance > 0f && atStart)
			{
				this.Lunge();
			}
			else
			{
				this.Release(this.heading.Angle);
			}
		}
		
		if(this.rampageTimer < 0.1f)
		{
			Vector orig = Vector.Scaled(this.velocity, 0.15f);
			
			// Streak opacity rises with speed and lunge, is capped at 1, and spawns nothing at 0.1
			// or below. E.g. speed 0.5 with lunge 0 gives geomFactor 0.1, a horizontal alpha of
			// 0.3825 and a vertical alpha of 0.05, so only the heavy streak appears.
			float geomFactor = 0.1f + 0.9f * this.lunge;
			
			float horAlpha = 0.35f + 0.65f * velocity.Length * geomFactor;
			
			if(horAlpha > 1f) horAlpha = 1f;
			if(horAlpha > 0.1f)
			{
				GameSession.Instance.Effects.SpawnHeavyStreak(this.ratModel.GetPoint(1u).Translated(this.ratPos), this.ratModel.GetPoint(2u).Translated(this.ratPos), orig, horAlpha);
			}
			
			float vertAlpha = velocity.Length * geomFactor;
			if(vertAlpha > 1f) vertAlpha = 1f;
			if(vertAlpha > 0.1f)
			{
				GameSession.Instance.Effects.SpawnStreak(this.ratModel.GetPoint(0u).Translated(this.ratPos), this.ratModel.GetPoint(1u).Translated(this.ratPos), orig, vertAlpha);
				GameSession.Instance.Effects.SpawnStreak(this.ratModel.GetPoint(2u).Translated(this.ratPos), this.ratModel.GetPoint(3u).Translated(this.ratPos), orig, vertAlpha);
			}
		}
		
		this.SteerFromInput();
	}
	
	public void Tick(float elapsedSeconds)
	{
		this.ratPos.Add(this.velocity);
		
		float ease, speed;
		Pose pose = new Pose();
		pose.SetIdentity();
		
		if(this.flipAngle.Angle != 0f)
		{
			pose.Flip(this.flipAngle.Angle);
		}
		
		pose.Rotate(this.heading.Angle);
		this.ratModel.Transform = pose;
		this.ratModel.Project(elapsedSeconds, true);
		
		// At speed 2, ease is 0.05 + 0.95 × 0.5 = 0.525 and speed is 25 + 50 × 0.5 = 50; speed is
		// capped at 75, but ease is not.
		ease = 0.05f + 0.95f * (this.velocity.Length / 4f);
		speed = 25f + 50f * (this.velocity.Length / 4f);
		
		if(speed > 75f) speed = 75f;
		
		GameEngine.Instance.Audio.ScheduleLoop(0u, 1u, speed, ease);
		
		if(this.rampageTimer > 0f)
		{
			this.rampageTimer -= 0.037037037f;
			
			if(this.rampageTimer < 0f) this.rampageTimer = 0f;
		}
	}
	
	public void Nudge(Vector direction, float strength)
	{
		Vector push = Vector.Scaled(direction, strength * 0.04f);
		this.velocity.Add(push);
	}
	
	public void DrawBody(IMeshWriter writer)
	{
		this.ratModel.Draw(writer, 0.8f);
		GameSession.Instance.Renderer.DrawShadow(writer, this.ratPos.X, this.ratPos.Y, RatController.Size);
		
		if(this.rampageTimer > 0f)
		{
			GameSession.Instance.Renderer.DrawRect(writer, this.ratPos.X, this.ratPos.Y, RatController.Size, this.rampageTimer, this.rampageAngle);
		}
	}
	
	public void DrawGlow(IMeshWriter writer)
	{
		// The ring is drawn only in an interactive state, and the null check covers calls made
		// before Reset has set a state.
		if(this.state == null) return;
		if(!this.state.IsInteractive) return;
		
		float scale = this.ground.Oscillate(10f, 11f);
		
		Pose pose = new Pose();
		pose.SetIdentity();
		pose.Scale(scale);
		
		this.groundModel.Transform = pose;
		this.groundModel.Update();
		this.groundModel.Draw(writer, this.ground.Oscillate(0.25f, 0.5f));
	}
	
	/// <summary>
	/// Raises lunge by 0.1 per call up to 1 and pushes along planner.TargetSpeed, used as an angle,
	/// with length 0.04 × lunge. Speed is then capped at 4, so a length of 5 is scaled by 0.8. The
	/// old velocity's sideways part, measured against the heading, gets a perpendicular push whose
	/// direction comes from its sign.
	/// </summary>
	public void Lunge()
	{
		this.lunge += 0.1f;
		
		if(this.lunge > 1f) this.lunge = 1f;
		
		Vector local = new Vector();
		local.CopyFrom(this.velocity);
		local.Rotate(-this.heading.Angle);
		
		float side = local.X;
		
		Vector push = new Vector();
		push.SetPolar(this.planner.TargetSpeed, 1f);
		push.Scale(0.04f * this.lunge);
		
		this.velocity.Add(push);
		
		float comp = this.velocity.Length;
		
		if(comp > 4f)
		{
			this.velocity.Scale(4f / comp);
		}
		
		GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, push.Angle - 180f, RatController.ImpulseStrength, this.lunge);
		
		if(side < 0f)
		{
			this.moveRatTowards(-side, this.heading.Angle + 90f, 0.35f);
		}
		else if(side > 0f)
		{
			this.moveRatTowards(side, this.heading.Angle - 90f, 0.35f);
		}
	}
	
	/// <summary>
	/// Braking: drops the lunge and stops dead below speed 0.01. Otherwise it pushes against the
	/// velocity by at most 0.03, spawning no trail because the factor is 0, and then weights trails
	/// along the heading axes.
	/// </summary>
	private void halfShiftRubberBand()
	{
		this.lunge = 0f;
		this.ground.Phase = 1f;
		
		if(this.velocity.Length < 0.01f)
		{
			this.velocity.Set(0f, 0f);
			return;
		}
		
		Vector difVec = new Vector(-this.velocity.X, -this.velocity.Y);
		this.moveRatTowards(this.velocity.Length, difVec.Angle, 0f);
		
		float factorX = 0f, factorY = 0f;
		
		Vector myVec = new Vector();
		myVec.CopyFrom(this.velocity);
		myVec.Rotate(-this.heading.Angle);

		float absY = -myVec.Y;
		float absX = myVec.X;

		float distY = Math.Abs(absY), distX = Math.Abs(absX);

		// factorX weights the trails driven by Y and factorY those driven by X. E.g. local (0.5,
		// -1) gives absY 1 and absX 0.5, so the heading trail gets 0.5 and the side trail 0.25;
		// equal components give both a weight of 1.
		if(distY > distX && distY != 0f)
		{
			factorX = 1f;
			factorY = distX / distY;
		}
		else if(distX > distY && distX != 0f)
		{
			factorX = distY / distX;
			factorY = 1f;
		}
		else
		{
			factorX = 1f;
			factorY = 1f;
		}
		
		if(absY < 0f)
		{
			GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, this.heading.Angle - 180f, RatController.ImpulseStrength, 0.5f * factorX);
		}
		else if(absY > 0f)
		{
			GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, this.heading.Angle, RatController.ImpulseStrength, 0.5f * factorX);
		}
		
		if(absX < 0f)
		{
			GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, this.heading.Angle - 180f + 90f, RatController.ImpulseStrength, 0.5f * factorY);
		}
		else if(absX > 0f)
		{
			GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, this.heading.Angle - 180f - 90f, RatController.ImpulseStrength, 0.5f * factorY);
		}
	}
	
	/// <summary>
	/// The push is capped at 0.03, and a trail spawns only when comp reached that cap and factor is
	/// positive, so comp 0.02 never spawns one.
	/// </summary>
	private void moveRatTowards(float comp, float radAngle, float factor)
	{
		if(comp > 0.03f)
		{
			comp = 0.03f;
		}
		
		this.velocity.Offset(Geometry.PolarX(radAngle, comp), Geometry.PolarY(radAngle, comp));
		
		if(comp >= 0.03f && factor > 0f)
		{
			GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, radAngle - 180f, RatController.ImpulseStrength, factor);
		}
	}
	
	/// <summary>
	/// A lunge of 0.05 drops to 0 with no trail, and a lunge that is already 0 returns at once.
	/// </summary>
	public void Release(float curAngle)
	{
		if(this.lunge == 0f) return;
		
		this.lunge -= 0.1f;
		
		if(this.lunge < 0f)
		{
			this.lunge = 0f;
			return;
		}
		
		GameSession.Instance.Effects.SpawnTrail(this.ratPos, this.velocity, curAngle - 180f, RatController.ImpulseStrength, 0.5f);
	}
	
	public void SteerFromInput()
	{
		this.SteerTowards(this.planner.TargetSpeed);
	}
	
	/// <summary>
	/// A target more than 112 degrees away, with no flip under way, sets the heading to 180
	/// outright and flipAngle to 174. turnSpeed then moves toward 6 or -6 by the sign of the
	/// remaining delta, or settles when aligned.
	/// </summary>
	public void SteerTowards(float angle)
	{
		Accumulator target = new Accumulator(angle);
		
		if(this.heading.DeltaTo(target) < -112f || this.heading.DeltaTo(target) > 112f)
		{
			if(this.flipAngle.Angle == 0f)
			{
				this.flipAngle.Angle = 174f;
				this.heading.Angle = 180f;
			}
		}
		
		if(this.heading.DeltaTo(target) < 0f)
		{
			this.turnSpeed = Geometry.Approach(this.turnSpeed, 0.5f, 6f);
		}
		else if(this.heading.DeltaTo(target) > 0f)
		{
			this.turnSpeed = Geometry.Approach(this.turnSpeed, 0.5f, -6f);
		}
		else
		{
			this.turnSpeed = Geometry.Settle(this.turnSpeed, 0.5f);
		}
		
		this.heading.TurnTowards(target, this.turnSpeed);
		
		this.ResetHeading();
	}
	
	public void ResetHeading()
	{
		Accumulator upright = new Accumulator(0f);
		
		if(this.flipAngle.Angle != 0f)
		{
			this.flipAngle.TurnTowards(upright, 6f);
		}
	}
	
	/// <summary>
	/// Reflects velocity off the contact and steps the position back by the old velocity. Strength
	/// is difX / 4 capped at 1: difX 2 gives an effect value of 5 + 45 × 0.5 = 27.5 and a weight of
	/// 0.5. Forward hits pass the direction through SnapTo(45) and drop the lunge; other hits start
	/// the lockout.
	/// </summary>
	public void Collide(Vector contact, IMotionTracker tracker, bool fwd, float factor)
	{
		Vector previousVelocity = new Vector(this.velocity);
		Vector difVec;
		
		this.velocity = Collision.Reflect(this.ratPos, contact, this.velocity, out difVec);
		
		this.ratPos.Subtract(previousVelocity);
		
		float difX = Collision.Distance(difVec, previousVelocity);
		
		// relativeDif is used only in branches that also check previousVelocity.Length > 0, so a
		// zero old speed never reaches it.
		float relativeDif = difX / previousVelocity.Length;
		
		float impactStrength = difX / 4f;
		
		if(impactStrength > 1f) impactStrength = 1f;
		
		if(fwd)
		{
			if(impactStrength > 0.005f)
			{
				float effectValue = 5f + (50f - 5f) * impactStrength;
				float effectWeight = 0.6f + (0.4f - 0.6f) * impactStrength;
				
				tracker.PlayEffect(0u, 0u, effectValue, effectWeight);
			}
			
			float comp = this.velocity.Length;
			
			Accumulator vec = new Accumulator(this.velocity.Angle);
			vec.SnapTo(45f);
			this.velocity.SetPolar(vec.Angle, comp);
			
			this.lunge = 0f;
			
			if(factor > 0f && previousVelocity.Length > 0f)
			{
				Vector velocityLoss = Vector.Scaled(this.velocity, relativeDif * factor);
				this.velocity.Subtract(velocityLoss);
			}
		}
		else if(previousVelocity.Length > 0f)
		{
			float val = difX / 2f;
			
			if(val > 1f) val = 1f;
			
			if(factor > 0f)
			{
				Vector velocityLoss = Vector.Scaled(this.velocity, relativeDif * factor);
				this.velocity.Subtract(velocityLoss);
				
				this.velocity.Decay(0.04f);
			}
			
			// difX 1 gives 0.5 here, and Tick brings it under 0.1 after 11 calls, which ends the
			// input lockout in Move.
			this.rampageTimer = val;
			this.rampageAngle = val;
			
			if(impactStrength > 0.005f)
			{
				float effectValue = 5f + (50f - 5f) * impactStrength;
				float effectWeight = 0.6f + (0.4f - 0.6f) * impactStrength;
				
				tracker.PlayEffect(0u, 0u, effectValue, effectWeight);
			}
		}
	}
	
	/// <summary>
	/// Clears Progress so that ExitState's meter starts at 0, then bursts one flash, 150 splashes
	/// and 120 rings at the rat, each given its velocity.
	/// </summary>
	public void Celebrate(IMotionTracker tracker)
	{
		this.rampageTimer = 0f;
		this.lunge = 0f;
		this.progress.Value = 0f;
		
		tracker.PlayEffect(0u, 2u, 100f, 1f);
		
		this.SetState(ExitState.Instance);
		
		GameSession.Instance.Effects.SpawnFlash(this.Position.X, this.Position.Y, RatController.Size, this.Velocity.X, this.Velocity.Y);
		
		for(uint i = 0; i < 150u; i++)
		{
			GameSession.Instance.Effects.SpawnSplash(this.Position.X, this.Position.Y, RatController.Size, this.Velocity.X, this.Velocity.Y);
		}
		
		for(uint i = 0; i < 120u; i++)
		{
			GameSession.Instance.Effects.SpawnRing(this.Position.X, this.Position.Y, RatController.Size, this.Velocity.X, this.Velocity.Y);
		}
	}
	
	/// <summary>
	/// Clears the same values as Celebrate, but enters SpinState and breaks the body into one line
	/// effect per edge and one point per vertex.
	/// </summary>
	public void BeginDefeat(IMotionTracker tracker)
	{
		this.rampageTimer = 0f;
		this.lunge = 0f;
		this.progress.Value = 0f;
		
		this.SetState(SpinState.Instance);
		
		this.scatterShards();
	}
	
	private void scatterShards()
	{
		GameSession.Instance.Renderer.SetOrigin(this.Position.X, this.Position.Y);
		
		for(uint i = 0; i < this.ratModel.EdgeCount; i++)
		{
			Vector from, to;
			
			this.ratModel.GetEdge(i, out from, out to);
			
			from.Offset(GameSession.Instance.Renderer.OriginX, GameSession.Instance.Renderer.OriginY);
			to.Offset(GameSession.Instance.Renderer.OriginX, GameSession.Instance.Renderer.OriginY);
			
			GameSession.Instance.Effects.SpawnLine(from, to, this.Velocity);
		}
		
		for(uint i = 0; i < this.ratModel.VertexCount; i++)
		{
			FloatCommandBase corner = this.ratModel.GetPoint(i);
			
			GameSession.Instance.Effects.SpawnPoint(corner.X + GameSession.Instance.Renderer.OriginX, corner.Y + GameSession.Instance.Renderer.OriginY, this.Velocity.Angle, this.Velocity.Length);
		}
	}
	
	/// <summary>
	/// SpinState passes true, so with no button held the rat waits in AwaitInputState; ExitState's
	/// false goes straight to DefeatState.
	/// </summary>
	public void EnterNextState(bool waitForInput)
	{
		this.progress.Value = 0f;
		
		if(waitForInput && !AwaitInputState.ButtonHeld)
		{
			this.SetState(AwaitInputState.Instance);
			return;
		}
		
		this.SetState(DefeatState.Instance);
	}
	
	/// <summary>
	/// From 1.0 away, the rat takes three 0.3 steps to reach 0.1 and then snaps onto the pickup's
	/// center.
	/// </summary>
	public void ClampToTarget()
	{
		if(this.lastPickup == null) return;
		
		this.velocity.Decay(0.4f);
		
		Vector center = new Vector(this.lastPickup.PositionX + this.lastPickup.Width * 0.5f, this.lastPickup.PositionY + this.lastPickup.Height * 0.5f);
		Vector dif = Vector.Subtract(center, this.ratPos);
		
		float dist = dif.Length;
		float angle = dif.Angle;
		float maxStep = 0.3f;
		
		if(maxStep < dist)
		{
			Vector step = new Vector();
			step.SetPolar(angle, maxStep);
			this.ratPos.Add(step);
			return;
		}
		
		this.ratPos.CopyFrom(center);
	}
	
	/// <summary>
	/// Ignored unless the state is interactive, which here means only PlayState, so once
	/// ResultsState starts, later calls cannot replace the result or pickup.
	/// </summary>
	public void Begin(LevelNode pickup, Level.LevelId result, string title, string subtitle, PreResultsEffects effects)
	{
		if(!this.IsInteractive) return;
		
		this.lastResult = result;
		this.title = title;
		this.lastEffect = effects;
		this.subtitle = subtitle;
		this.progress.Value = 0f;
		this.lastPickup = pickup;
		
		this.SetState(ResultsState.Instance);
	}
}
