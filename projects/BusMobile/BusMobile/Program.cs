namespace BusMobile
{
    /// <summary>
    /// BusMobile.exe: BusMobile's classes live in BriraRa.dll with the rest of the suite (OneData
    /// and the documents are shared), so the program only hands its command line to Global.Main.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            BriraRa.Global.Main(args);
        }
    }
}
