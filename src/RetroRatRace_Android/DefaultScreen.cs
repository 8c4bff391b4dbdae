/// <summary>
/// Display configuration built from two string-table entries and 2u, with Spacing set to 25.
/// </summary>
internal class DefaultScreen : DisplayConfig
{
  public DefaultScreen()
    : base(StringTable.Get(10248), StringTable.Get(10291), 2u)
  {
    Spacing = 25;
  }
}
