using System.Collections.Generic;

/// <summary>
/// Input messages (keys, typed characters, touches) held until the engine's tick hands them to the screens.
/// Safe to post from another thread than the game loop's.
/// </summary>
internal class MessageQueue : ITextPrinter
{
    private delegate void Message(ITextPrinter printer);

    private Queue<Message> messages = new Queue<Message>();

    /// <summary>
    /// Drops the messages not yet handed on
    /// </summary>
    public void Clear()
    {
        lock (messages)
        {
            messages.Clear();
        }
    }

    /// <summary>
    /// Hands every queued message to printer, oldest first
    /// </summary>
    public void Enqueue(ITextPrinter printer)
    {
        while (true)
        {
            Message message;

            lock (messages)
            {
                if (messages.Count == 0)
                {
                    return;
                }

                message = messages.Dequeue();
            }

            message(printer);
        }
    }

    private void Post(Message message)
    {
        lock (messages)
        {
            messages.Enqueue(message);
        }
    }

    public void OnButtonDown(ButtonCode button)
    {
        Post(delegate(ITextPrinter printer) { printer.OnButtonDown(button); });
    }

    public void SetButtonHint(ButtonCode button)
    {
        Post(delegate(ITextPrinter printer) { printer.SetButtonHint(button); });
    }

    public void WriteChar(char character)
    {
        Post(delegate(ITextPrinter printer) { printer.WriteChar(character); });
    }

    public void PrintAt(uint textId, TouchState position)
    {
        Post(delegate(ITextPrinter printer) { printer.PrintAt(textId, position); });
    }

    public void PrintLeft(uint textId, TouchState position)
    {
        Post(delegate(ITextPrinter printer) { printer.PrintLeft(textId, position); });
    }

    public void PrintRight(uint textId, TouchState position)
    {
        Post(delegate(ITextPrinter printer) { printer.PrintRight(textId, position); });
    }

    public void PrintCenter(uint textId, TouchState position)
    {
        Post(delegate(ITextPrinter printer) { printer.PrintCenter(textId, position); });
    }
}
