// Stands in for the ToGame mod injector, which patches code mods into the running game. No such
// mods exist for this build, so loading finds none and changes nothing.
namespace ToGameModInjector
{
    public static class ToGameModManager
    {
        /// <summary>Loads the injected code mods: there are none here.</summary>
        public static void LoadToGameMod()
        {
        }
    }
}
