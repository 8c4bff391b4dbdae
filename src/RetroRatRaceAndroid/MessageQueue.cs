using System.Collections.Generic;

/// <summary>
/// Input messages held until the engine's tick hands them to the screens
/// </summary>
internal class MessageQueue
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
}
