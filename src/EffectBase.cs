using System;

// Abstract base class for a sound effect asset
internal abstract class EffectBase : IDisposable
{
	// Tell if the audio is loaded
	public abstract bool IsLoaded {
		get;
	}

	// Release the audio
	public abstract void Unload ();

	// Load the audio from its asset name
	public abstract void Load (string tcName);

	// Release all resources
	public void Dispose ()
	{
		// Subclasses free their resources by overriding Dispose(bool). This path always passes
		// true.
		this.Dispose (true);
		GC.SuppressFinalize (this);
	}

	// Release resources, called from destructor or Dispose
	protected virtual void Dispose (bool disposing)
	{}

	protected EffectBase ()
	{}
}
