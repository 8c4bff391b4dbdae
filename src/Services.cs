/// <summary>
/// Global object factory
/// </summary>
internal class Services
{
    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static GameRenderer GetRenderer()
    {
        var host = AppHost.Instance;

        return host;
    }

    public static TextureBase CreateTexture(SlotGroup slots)
    {
        var texture = new GlTexture(slots);

        return texture;
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IResourceRegistry GetAudio(bool enabled)
    {
        var manager = SoundPoolManager.Instance;

        return manager;
    }

    public static IMedalData CreateMedal(uint id)
    {
        var entry = new NullEntry();

        return entry;
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IFileAccess FileSystem
    {
        get
        {
            return ActivityLink.Instance;
        }
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IFileAccess Storage
    {
        get
        {
            return AssemblyLink.Instance;
        }
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IInputProvider Input
    {
        get
        {
            return ContextLink.Instance;
        }
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static MessageSenderBase Network
    {
        get
        {
            return AndroidMessageSender.Instance;
        }
    }

    public static ISoundProvider Sound
    {
        get
        {
            return SoundLink.Instance;
        }
    }

    public static IDebugConsole Debugger
    {
        get
        {
            return RenderLink.Instance;
        }
    }
}
