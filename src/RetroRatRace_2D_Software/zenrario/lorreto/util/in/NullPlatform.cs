internal partial class NullPlatform : IDialogue
{
    public bool IsEnabled
    {
        get
        {
            return true;
        }
    }
}
