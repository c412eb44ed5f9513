/*
 * Declares the ProfilePath setting key and a table pairing each key with its default value, here
 * empty.
 */
namespace BriraRa
{
    using LorleTec.Cmd;
    using LorleTec.Core.Config;

    public class SettingKeys
    {
        public const string ProfilePath = "ProfilePath";
    }

    public class SettingDefaults
    {
        public static string[,] Values = new string[,]
        {    
            {SettingKeys.ProfilePath, ""}
        };
    }
}
