// Stand-in for the LocalizationManager library. The real one loads translations into the game's
// localization, which is not rebuilt, so Load does nothing here.
namespace LocalizationManager
{
    public static class Localizer
    {
        public static void Load()
        {
        }
    }
}
