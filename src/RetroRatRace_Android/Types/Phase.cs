/// <summary>
/// Four ordered stages from Start to Finish, with Start as the default value.
/// </summary>
internal enum Phase
{
    Start,
    Middle,
    Late,
    Finish
}
