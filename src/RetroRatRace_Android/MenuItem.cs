/*
 * Matches a typed line against a fixed run of keywords and, on a match, runs the one handler it
 * was built with. TryRun splits the line on spaces and tabs, needs the leading tokens to equal the
 * keywords ignoring case, and gives an argument-taking handler the whole token array, keywords
 * included.
 */
using System;

// A console command, run when a typed line matches its keywords
internal class MenuItem
{
    public delegate void Command();

    public delegate void CommandWithArgs(string[] tokens);

    private string[] keywords;
    private string description;
    private Command command;
    private CommandWithArgs commandWithArgs;
    private bool acceptsArguments;

    public MenuItem(string[] keywords, string description, Command handler, bool acceptsArguments)
    {
        this.keywords = keywords;
        this.description = description;
        this.command = handler;
        this.acceptsArguments = acceptsArguments;
    }

    public MenuItem(string[] keywords, string description, CommandWithArgs handler, bool acceptsArguments)
    {
        this.keywords = keywords;
        this.description = description;
        this.commandWithArgs = handler;
        this.acceptsArguments = acceptsArguments;
    }

    public string Name
    {
        get { return String.Join(" ", keywords); }
    }

    public string Description
    {
        get { return description; }
    }

    public bool TryRun(string line)
    {
        string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        // With keywords "add rat", the line "add" fails on count, and "ADD rat 3" matches only
        // when acceptsArguments is set.
        if (tokens.Length < keywords.Length || (tokens.Length > keywords.Length && !acceptsArguments))
        {
            return false;
        }

        for (int i = 0; i < keywords.Length; i++)
        {
            if (string.Compare(tokens[i], keywords[i], StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
        }

        // Each constructor sets just one of the two handlers, so a null command means the item was
        // built with a CommandWithArgs.
        if (command != null)
        {
            command();
        }
        else
        {
            commandWithArgs(tokens);
        }

        return true;
    }
}
