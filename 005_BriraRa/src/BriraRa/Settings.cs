namespace BriraRa 
{
    public class SettingKeys
    {
        public const string ProfilePath = "ProfilePath";
    }

    public class SettingDefaults
    {
        public static string [,] Values = { 
            { SettingKeys.ProfilePath, "" }
        };
    }
}
