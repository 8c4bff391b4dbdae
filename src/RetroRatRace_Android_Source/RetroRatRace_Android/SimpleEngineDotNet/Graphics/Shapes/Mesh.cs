namespace SimpleEngineDotNet
{
    public enum Colors
    {
        [IdAttribute(2000000001u)]
        Red,

        [IdAttribute(2000000002u)]
        Green,

        [IdAttribute(2000000003u)]
        Blue,

        [IdAttribute(2000000004u)]
        Yellow,

        [IdAttribute(2000000005u)]
        Cyan,

        [IdAttribute(2000000006u)]
        Magenta,

        [IdAttribute(2000000007u)]
        White
    }
}
