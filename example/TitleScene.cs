namespace Example
{
    internal static partial class Scenes
    {
        private static void Title() { }
    }
}
