using System.Collections.Generic;

// Input messages held until the engine's tick hands them to the screens
internal class MessageQueue
{
    private delegate void Message(ITextPrinter printer);

    private Queue<Message> messages = new Queue<Message>();

    public void Clear()
    {
        lock (messages)
        {
            messages.Clear();
        }
    }

    // Hands every queued message to printer, oldest first
    public void DispatchAll(ITextPrinter printer)
    {
        while (true)
        {
            Message message;

            // Only the dequeue holds the lock. Each message runs after the lock is released, and
            // the loop also drains anything queued meanwhile.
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
