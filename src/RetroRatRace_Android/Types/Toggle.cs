/// <summary>
/// Two-state switch where Off is zero and therefore the default value.
/// </summary>
internal enum Toggle
{
    Off,
    On
}
