/*
 * Two document kinds; Carico is 0 and so the default.
 */
namespace One.Common.Constants
{
    public enum DocXETipo
    {
        Carico,
        Scarico
    }
}
