public interface IScopeListener
{
    void Begin(MessageDialog binding);

    void End(MessageDialog binding);
}
