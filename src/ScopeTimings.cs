/*
 * Times nested, named scopes: BeginScope pushes a Scope with its start time and nesting depth, and
 * EndScope pops back to the matching key and adds the elapsed milliseconds to that key's Timing.
 * When the outermost scope ends and the trace is visible, the overlay text is rebuilt from all
 * timings in first-seen order, indented by depth. Close writes each key's count, average and
 * maximum to the log and clears everything. One lazily created shared instance holds all this
 * state.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Trace of the engine's timed scopes (ScopedTrace); its text is the debug overlay drawn over the screens
/// </summary>
internal class ScopeTimings
{
    /// <summary>
    /// singelton instance
    /// </summary>
    private static ScopeTimings instance;

    /// <summary>
    /// Scopes begun and not yet ended, innermost on top
    /// </summary>
    private Stack<Scope> scopes = new Stack<Scope>();

    /// <summary>
    /// Timing of each scope by key, and the keys in the order first seen
    /// </summary>
    private Dictionary<string, Timing> timings = new Dictionary<string, Timing>();
    private List<string> order = new List<string>();

    /// <summary>
    /// One stopwatch started with the instance; scope times are differences of its elapsed
    /// milliseconds.
    /// </summary>
    private System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    private StringBuilder message = new StringBuilder();

    private bool isVisible;

    public static ScopeTimings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ScopeTimings();
            }

            return instance;
        }
    }

    /// <summary>
    /// Is the trace shown over the screens
    /// </summary>
    public bool IsVisible
    {
        get { return isVisible; }
    }

    /// <summary>
    /// Trace text: one line per scope with its last and average time
    /// </summary>
    public StringBuilder Message
    {
        get { return message; }
    }

    public void BeginScope(string category, string parent, string content)
    {
        // Depth is the number of scopes already open, so a top-level scope has depth 0.
        scopes.Push(new Scope(Key(category, parent), category, parent, scopes.Count, clock.Elapsed.TotalMilliseconds));
    }

    public void EndScope(string category, string parent, string content)
    {
        string key = Key(category, parent);
        double now = clock.Elapsed.TotalMilliseconds;

        // Pops until the matching key, dropping scopes begun inside it that were never ended; if
        // the key is not open at all, the whole stack is emptied and nothing is recorded.
        while (scopes.Count > 0)
        {
            Scope scope = scopes.Pop();

            if (scope.Key == key)
            {
                Record(scope, now - scope.Start);
                break;
            }
        }

        // Rebuilding only once no scope is open means the text is made once per outermost scope
        // rather than at every nested end.
        if (scopes.Count == 0 && isVisible)
        {
            BuildMessage();
        }
    }

    /// <summary>
    /// Writes the collected timings to the log and forgets them
    /// </summary>
    public void Close()
    {
        foreach (string key in order)
        {
            Timing timing = timings[key];
            // Each recorded key has a count of at least 1, so the average never divides by zero.
            Logger.Instance.LogWarning(timing.Category + "\t" + timing.Parent + "\t" + timing.Count + "\t" + (timing.Total / timing.Count).ToString("0.000") + "\t" + timing.Max.ToString("0.000"));
        }

        scopes.Clear();
        timings.Clear();
        order.Clear();
        message.Length = 0;
    }

    private static string Key(string category, string parent)
    {
        // Joining parent and category times the same category separately under different parents;
        // e.g. parent Game and category Draw give Game/Draw.
        return parent + "/" + category;
    }

    private void Record(Scope scope, double milliseconds)
    {
        Timing timing;

        if (!timings.TryGetValue(scope.Key, out timing))
        {
            // Depth is fixed the first time a key is seen and kept even if later nesting differs.
            timing = new Timing(scope.Category, scope.Parent, scope.Depth);
            timings.Add(scope.Key, timing);
            order.Add(scope.Key);
        }

        timing.Last = milliseconds;
        timing.Total += milliseconds;
        timing.Count++;

        if (milliseconds > timing.Max)
        {
            timing.Max = milliseconds;
        }
    }

    private void BuildMessage()
    {
        message.Length = 0;

        foreach (string key in order)
        {
            Timing timing = timings[key];
            // Two spaces per nesting level; the bracketed figure is the running average.
            message.Append(' ', timing.Depth * 2);
            message.Append(timing.Parent).Append(' ').Append(timing.Category).Append(": ");
            message.Append(timing.Last.ToString("0.00")).Append(" ms (").Append((timing.Total / timing.Count).ToString("0.00")).Append(" ms)");
            message.Append('\n');
        }
    }

    private class Scope
    {
        public readonly string Key;
        public readonly string Category;
        public readonly string Parent;
        public readonly int Depth;
        public readonly double Start;

        public Scope(string key, string category, string parent, int depth, double start)
        {
            Key = key;
            Category = category;
            Parent = parent;
            Depth = depth;
            Start = start;
        }
    }

    private class Timing
    {
        public readonly string Category;
        public readonly string Parent;
        public readonly int Depth;
        public double Last;
        public double Total;
        public double Max;
        public int Count;

        public Timing(string category, string parent, int depth)
        {
            Category = category;
            Parent = parent;
            Depth = depth;
        }
    }
}
