/*
 * Owns two sprite batches that are filled each frame between Begin and End: a background one on
 * sheet 6 with room for 4000 and a foreground one on sheet 5 with room for 1500. End hands the
 * batch's content to the batch passed in. It also tracks a results overlay whose fade builds with
 * each ShowResults call.
 */
using System;

// The game's two world batches (level and effects behind, rat and effects in front)
// and the backdrop shown while the rat waits for input after a run.
class EntityManager
{
  private const uint WorldSheet = 6u;
  private const uint RatSheet = 5u;
  private const float ResultsFadeFrames = 30f;

  private SpriteBatch background = new SpriteBatch("Background", 4000u, false);
  private SpriteBatch foreground = new SpriteBatch("Foreground", 1500u, false);
  private bool showingResults;
  private int resultsMode;
  private uint resultsFrames;

  public EntityManager()
  {
  }

  public void Reset()
  {
    showingResults = false;
    resultsMode = 0;
    resultsFrames = 0u;
  }

  public bool IsShowingResults
  {
    get { return showingResults; }
  }

  public void ShowResults(int mode)
  {
    // Meant to be called once per frame; showing for the first time or switching mode restarts the
    // fade count.
    if (!showingResults || mode != resultsMode)
    {
      resultsFrames = 0u;
    }
    showingResults = true;
    resultsMode = mode;
    resultsFrames++;
  }

  public void DrawResults(ISpriteBatch batch)
  {
    // The fade rises to 0.5 over 30 calls; for example, 15 calls give 0.25.
    float alpha = Math.Min(resultsFrames / ResultsFadeFrames, 1f) * 0.5f;
    // Mode 2 gets a dark red tint and every other mode a dark teal one.
    if (resultsMode == 2)
    {
      batch.Submit(new Rgba(0.25f, 0f, 0f, alpha));
    }
    else
    {
      batch.Submit(new Rgba(0f, 0.25f, 0.25f, alpha));
    }
  }

  public IMeshWriter BeginBackground(bool live)
  {
    // Starts a fresh fill each call; EndBackground must follow so the content reaches the target
    // batch.
    background.Begin(WorldSheet, Alignment.Center);
    return background;
  }

  public void EndBackground(ISpriteBatch batch)
  {
    background.End(batch);
  }

  public IMeshWriter BeginForeground(bool live)
  {
    foreground.Begin(RatSheet, Alignment.Center);
    return foreground;
  }

  public void EndForeground(ISpriteBatch batch)
  {
    foreground.End(batch);
  }
}
