/*
 * Lists eight player titles. Each read of GetPlayerIndex returns the next counter value (0, 1, 2
 * and so on) and does not wrap at the end of Names.
 */
namespace Multiplayer
{
    public static class Shared
    {
        public static readonly string[] Names = {
            "Master",
            "Loyal Friend",
            "Newcomer",
            "The One",
            "The Chosen One",
            "The Hero",
            "The Legend",
            "The God"
        };

        private static int _currentNameIndex;
        public static int GetPlayerIndex => _currentNameIndex++;
    }
}
