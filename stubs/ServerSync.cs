// Stand-in for the ServerSync library: it keeps the versions it is given. The real one compares
// them with the game's server's, which is not rebuilt.
namespace ServerSync
{
    public class ConfigSync
    {
        public ConfigSync(string name)
        {
        }

        public string DisplayName { get; set; }
        public string CurrentVersion { get; set; }
        public string MinimumRequiredVersion { get; set; }
    }
}
