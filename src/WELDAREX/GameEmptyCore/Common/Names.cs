/// <summary>
/// A static class holding one shared string constant, Day1.
/// </summary>
public static class Names
{
    public const string Day1 = "day1";
}
