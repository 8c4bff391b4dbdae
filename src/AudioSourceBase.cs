using System;

// Abstract base class for a music source
internal abstract class AudioSourceBase
{
	private bool opDisposing;

	// Tell if a source is set
	public abstract bool HasSource {
		get;
	}

	// Clear the source
	public abstract void Clear ();

	// Set the source
	public abstract void SetPath (string tcPath);

	// Destructor, just invoke the non-event Dispose method
	~AudioSourceBase ()
	{
		this.DisposeCore (false);
	}

	// Release resources now
	public void ReleaseNow ()
	{
		this.DisposeCore (true);
		// Skip the finalizer, since resources are already released.
		GC.SuppressFinalize (this);
	}

	// Release resources
	protected virtual void DisposeCore (bool disposing)
	{
		// Only the first call gets past here; repeat releases return at once.
		if (this.opDisposing)
			return;

		this.opDisposing = true;
	}

	protected AudioSourceBase ()
	{}
}
