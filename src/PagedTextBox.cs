/// <summary>
/// A blinking label. This label is switching between different texts, but the time interval between two changes is fixed.
/// </summary>
internal class PagedTextBox : LabelElement
{
    /// <summary>
    /// A blinking label.
    /// </summary>
    /// <param name="layout">Gel style</param>
    public PagedTextBox(PanelLayout2 layout) : this(layout.ButtonStyle)
    {
    }

    /// <summary>
    /// The list of texts, between them to switch.
    /// </summary>
    private System.Collections.Generic.List<System.Text.StringBuilder> pages = new System.Collections.Generic.List<System.Text.StringBuilder>();

    /// <summary>
    /// Initialize the duration of fade.
    /// </summary>
    private float fadeTime = 0.5f;

    /// <summary>
    /// Initialize the duration of constant display.
    /// </summary>
    private float holdTime = 3f;

    /// <summary>
    /// A blinking label.
    /// </summary>
    /// <param name="style">Style</param>
    public PagedTextBox(PanelLayout2.ButtonSpec style) : base(style)
    {
    }

    /// <summary>
    /// A blinking label.
    /// </summary>
    /// <param name="layout">Style</param>
    /// <param name="heightFactor">Height factor</param>
    public PagedTextBox(PanelLayout2 layout, float heightFactor) : this(layout.ButtonStyle, heightFactor)
    {
    }

    /// <summary>
    /// A blinking label.
    /// </summary>
    /// <param name="style">Style</param>
    /// <param name="heightFactor">Height factor</param>
    public PagedTextBox(PanelLayout2.ButtonSpec style, float heightFactor) : base(style)
    {
        // The height scales the style's height, so 40 * 1.5 gives 60.
        this.Height = style.Height * heightFactor;
    }

    /// <summary>
    /// The duration of the fade effect in seconds.
    /// </summary>
    public float FadeInTime
    {
        get
        {
            return fadeTime;
        }

        set
        {
            // Clamped to 0.01 s instead of zero, because Draw divides by fadeTime.
            if (value <= 0)
            {
                fadeTime = 0.01f;
            }
            else
            {
                fadeTime = value;
            }
        }
    }

    /// <summary>
    /// The duration of the constant display in seconds.
    /// </summary>
    public float HoldTime
    {
        get
        {
            return holdTime;
        }

        set
        {
            // Zero or a negative value becomes 0.01 s, so the cycle always keeps a short hold
            // phase.
            if (value <= 0)
            {
                holdTime = 0.01f;
            }
            else
            {
                holdTime = value;
            }
        }
    }

    /// <summary>
    /// Loop of texts.
    /// </summary>
    private uint currentIndex;

    /// <summary>
    /// The indicator of time that has passed since the startup of the program, the looping process or a change between two texts.
    /// Of type float, which is the number of seconds that are passed.
    /// </summary>
    private float elapsed;

    /// <summary>
    /// The duration of one loop of the process.
    /// </summary>
    private float CycleDuration
    {
        get
        {
            // With the defaults this is 0.5 + 3 + 0.5 = 4 s.
            return (fadeTime + holdTime + fadeTime);
        }
    }

    /// <summary>
    /// GelView - Reset
    /// </summary>
    public virtual void Reset()
    {
        currentIndex = 0u;
        elapsed = 0.0f;
        ShowCurrentPage();
    }

    /// <summary>
    /// GelView - Is the View touched
    /// </summary>
    public override bool HitTest(WidgetContainer container, float x, float y, float touchX, float touchY)
    {
        if (!this.IsEnabled)
        {
            return false;
        }

        if (touchX < x)
        {
            return false;
        }

        // Edges count as inside, so a touch exactly at x + Width still hits.
        if (touchX > (x + this.Width))
        {
            return false;
        }

        if (touchY < y)
        {
            return false;
        }

        if (touchY > (y + this.Height))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes all texts.
    /// </summary>
    public void ClearPages()
    {
        // The text on display is not changed here; it stays until a new first page is added.
        pages = new System.Collections.Generic.List<System.Text.StringBuilder>();
        currentIndex = 0u;
        elapsed = 0.0f;
    }

    /// <summary>
    /// Adds the texts to the list and updates the default text.
    /// </summary>
    /// <param name="texts">Text array</param>
    public void AddLines(string[] texts)
    {
        foreach (var element in texts)
        {
            AddText(element);
        }
    }

    /// <summary>
    /// Adds the text to the list and updates the default text.
    /// </summary>
    /// <param name="text">Text as StringBuilder</param>
    public void AddPage(System.Text.StringBuilder text)
    {
        pages.Add(text);

        // Only the first page is shown at once; later pages wait for the cycle.
        if (pages.Count == 1)
        {
            SetText(text);
        }
    }

    
    /// <summary>
    /// Adds the text to the list and updates the default text.
    /// </summary>
    /// <param name="text">Text as string</param>
    public void AddText(string text)
    {
        AddPage(new System.Text.StringBuilder(text));
    }

    /// <summary>
    /// Adds the text to the list and updates the default text with the text wordlist.
    /// </summary>
    /// <param name="id">Id of text in wordlist</param>
    public void AddMessage(uint id)
    {
        AddPage(GameEngine.Instance.Texts.BuildLabel(id));
    }

    /// <summary>
    /// GelView - Update text
    /// </summary>
    public override void Update(WidgetContainer container, float x, float y, bool focused)
    {
        // Only during the hold phase does a touch inside the label jump straight to the fade-out;
        // with the defaults elapsed becomes 3.5 s.
        if ((elapsed > fadeTime) && (elapsed < (CycleDuration - fadeTime)))
        {
            if (GameEngine.Instance.GameSurface.HasItem(0))
            {
                if (HitTest(container, x, y, GameEngine.Instance.GameSurface.PointerX, GameEngine.Instance.GameSurface.PointerY))
                {
                    elapsed = (CycleDuration - fadeTime);
                    return;
                }
            }

            if (GameEngine.Instance.GameSurface.IsUnlocked(0))
            {
                if (HitTest(container, x, y, GameEngine.Instance.GameSurface.GetBestTime(0), GameEngine.Instance.GameSurface.GetSecondaryY(0)))
                {
                    elapsed = (CycleDuration - fadeTime);
                    return;
                }
            }
        }

        // A fixed step of one 60 Hz frame, independent of the real frame time, so a 4 s cycle
        // takes 240 updates.
        elapsed += 0.016666668f; // 1.0f / 60.0f

        if (elapsed >= CycleDuration)
        {
            elapsed = 0.0f;
            NextPage();
        }
    }

    /// <summary>
    /// Increase the value for text id in list.
    /// </summary>
    private void NextPage()
    {
        currentIndex++;

        // Wraps back to 0; with no pages the index stays 0 and ShowCurrentPage does nothing.
        if (currentIndex >= pages.Count)
        {
            currentIndex = 0;
        }

        ShowCurrentPage();
    }

    /// <summary>
    /// Updates text with the text in the list of indicated index.
    /// </summary>
    private void ShowCurrentPage()
    {
        // The guard covers an empty list and leaves the current text as it is.
        if (currentIndex < pages.Count)
        {
            SetText(pages[(int)currentIndex]);
        }
    }

    /// <summary>
    /// GelView - Draw
    /// </summary>
    public override void Draw(WidgetContainer container, ISpriteBatch batch, float x, float y, float opacity)
    {
        float alpha;

        if (elapsed < fadeTime) // fade ein
        {
            // An elapsed time of 0.25 with a fadeTime of 0.5 gives alpha 0.5.
            alpha = elapsed / fadeTime;
        }
        else if (elapsed > (CycleDuration - fadeTime)) // fade aus
        {
            // This mirrors the fade-in: in a 4 s cycle, elapsed 3.75 gives (4 - 3.75) / 0.5 = 0.5.
            alpha = (CycleDuration - elapsed) / fadeTime;
        }
        else // normaler Text
        {
            alpha = 1f;
        }

        Rgba color = Color.ScaleAlpha(alpha);

        if (!this.IsEnabled)
        {
            color = ToDisabledColor(color).ScaleAlpha(alpha);
        }

        // The screen transition percent is applied on top of the fade alpha.
        batch.DrawWrappedText(this.TextId, this.Size, x, y, this.Width, this.Height, this.Text, this.Alignment, this.Font, color.ScaleAlphaPercent(container.TransitionPercent), false, base.Spacing);
    }
}
