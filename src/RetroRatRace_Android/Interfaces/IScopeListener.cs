/// <summary>
/// Notified with a Binding when a scope begins and when it ends.
/// </summary>
public interface IScopeListener
{
    void Begin(Binding binding);

    void End(Binding binding);
}
