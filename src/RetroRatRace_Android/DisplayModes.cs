/*
 * Tracks three resolutions: the device's native one, the one shown now, and the last one the
 * player confirmed. It also offers a list of standard resolutions that fit the screen. SetNative
 * runs when the view size is known, and on its first call it restores a saved mode. SetMode and
 * RevertMode change the shown mode and ask the host to apply the view again. ConfirmMode makes the
 * shown mode the fallback and saves it. Scale and Quality read and write a lazily created settings
 * store directly.
 */
using System;
using System.Collections.Generic;

// A new mode is tried with SetMode, then kept with ConfirmMode or dropped with RevertMode
internal class DisplayModes : IInventory
{
    /// <summary>
    /// Candidates for GetModes, which keeps only those that match the rank and fit inside the
    /// native size.
    /// </summary>
    private static readonly AspectRatio[] StandardModes = new AspectRatio[] {
        new AspectRatio(1920u, 1080u), new AspectRatio(1280u, 800u), new AspectRatio(1280u, 720u),
        new AspectRatio(854u, 480u), new AspectRatio(800u, 480u),
        new AspectRatio(1024u, 768u), new AspectRatio(800u, 600u), new AspectRatio(640u, 480u)
    };

    private const string SettingsFile = "display.txt";
    private const string ModeKey = "mode";
    private const string ScaleKey = "scale";
    private const string QualityKey = "quality";

    private AppHost host;
    private AspectRatio nativeMode;
    private AspectRatio currentMode;
    private AspectRatio confirmedMode;
    private ConfigStore store;

    public DisplayModes(AppHost host)
    {
        this.host = host;
    }

    // Called with the device's own size when the game view gets its size
    public void SetNative(uint width, uint height)
    {
        // The shown mode follows the native size only while it is unset or equal to it. For
        // example, with native and current both 1280x720, a new native of 1920x1080 moves current
        // and confirmed to 1920x1080, but a chosen 800x480 stays.
        bool following = currentMode.Width == 0u || (currentMode.Width == nativeMode.Width && currentMode.Height == nativeMode.Height);
        // A saved mode is read only on the first call, and only when the stored mode text is not
        // empty. It then overrides the native size.
        bool first = currentMode.Width == 0u;
        nativeMode = new AspectRatio(width, height);
        if (following)
        {
            currentMode = nativeMode;
            confirmedMode = nativeMode;
        }
        if (first && Store.ReadString(ModeKey) != "")
        {
            currentMode = new AspectRatio(Store.ReadString(ModeKey));
            confirmedMode = currentMode;
        }
    }

    private ConfigStore Store
    {
        get
        {
            // Created on first use, so the file system is not touched until a setting is needed.
            if (store == null)
            {
                store = new ConfigStore(Services.FileSystem, "", SettingsFile);
            }
            return store;
        }
    }

    // Percent of the screen, as AppHost.ScalePercent
    public int Scale
    {
        // Gives 100 while nothing has been saved.
        get { return Store.ReadInt(ScaleKey, 100); }
        set { Store.Write(ScaleKey, value, true); }
    }

    public AspectRatio NativeMode
    {
        get { return nativeMode; }
    }

    public AspectRatio CurrentMode
    {
        get { return currentMode; }
    }

    // Largest first
    public List<AspectRatio> GetModes(ResultRank rank)
    {
        List<AspectRatio> modes = new List<AspectRatio>();
        // The native mode is listed only once it is known (width not 0).
        if (nativeMode.Width != 0u && Matches(nativeMode, rank))
        {
            modes.Add(nativeMode);
        }
        foreach (AspectRatio mode in StandardModes)
        {
            // A mode larger than the native size in either dimension is dropped, so no standard
            // mode is listed before SetNative runs. For example, native 1280x720 with a rank that
            // matches everything keeps 854x480, 800x480, 800x600 and 640x480; 1024x768 is too
            // tall.
            if (!Matches(mode, rank) || mode.Width > nativeMode.Width || mode.Height > nativeMode.Height)
            {
                continue;
            }
            // Prevents a duplicate when the native size is itself a standard mode.
            if (mode.Width == nativeMode.Width && mode.Height == nativeMode.Height)
            {
                continue;
            }
            modes.Add(mode);
        }
        modes.Sort(new AspectRatio(0u, 0u));
        return modes;
    }

    private static bool Matches(AspectRatio mode, ResultRank rank)
    {
        if (rank == ResultRank.Wide)
        {
            return mode.IsWidescreen;
        }
        if (rank == ResultRank.Other)
        {
            return !mode.IsWidescreen;
        }
        return true;
    }

    public void SetMode(AspectRatio mode)
    {
        currentMode = mode;
        // The new mode is not saved; only ConfirmMode stores it.
        host.ApplyView();
    }

    public void RevertMode()
    {
        currentMode = confirmedMode;
        host.ApplyView();
    }

    public void ConfirmMode()
    {
        confirmedMode = currentMode;
        Store.Write(ModeKey, confirmedMode.ToString(), true);
    }

    public ResultGrade Quality
    {
        // Stored as an int; gives Pass while nothing has been saved.
        get { return (ResultGrade)Store.ReadInt(QualityKey, (int)ResultGrade.Pass); }
        set { Store.Write(QualityKey, (int)value, true); }
    }
}
