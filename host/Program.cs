// The start: stands in for Unity's player, which loads the launcher scene and runs the player loop.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
