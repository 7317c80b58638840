// Stands in for the Unity player: the start of the game (scenes, frame loop and commands come with the Player's issue).
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("XiaWorld player");
            return 0;
        }
    }
}
