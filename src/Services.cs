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
        // Rendering goes through the AppHost singleton.
        return AppHost.Instance;
    }

    public static TextureBase CreateTexture(SlotGroup slots)
    {
        // Each call makes a new GlTexture over the given slot group.
        return new GlTexture(slots);
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IResourceRegistry GetAudio(bool enabled)
    {
        return SoundPoolManager.Instance;
    }

    public static IMedalData CreateMedal(uint id)
    {
        // Each call returns a new NullEntry.
        return new NullEntry();
    }

    /// <summary>
    /// OOH! Plugable
    /// </summary>
    public static IFileAccess FileSystem
    {
        get
        {
            // FileSystem and Storage share one interface but are served by different singletons,
            // ActivityLink and AssemblyLink.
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
            // Logger attaches and detaches its console through this RenderLink instance.
            return RenderLink.Instance;
        }
    }
}
