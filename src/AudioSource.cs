// Music source, holds the asset name of a track
internal class AudioSource : AudioSourceBase
{
	private string tcPath = "";

	// Tell if a source is set
	public override bool HasSource {
		// An empty string means no source; a null path given to SetPath counts as set.
		get { return (this.tcPath != ""); }
	}

	// Clear the source
	public override void Clear ()
	{
		this.tcPath = "";
	}

	// Set the source
	public override void SetPath (string tcPath)
	{
		this.tcPath = tcPath;
	}

	// Get the source
	public string Path {
		get { return (this.tcPath); }
	}

	public AudioSource ()
	{}
}
