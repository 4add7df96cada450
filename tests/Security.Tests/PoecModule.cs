namespace Security.Tests
{
    /// <summary>
    /// This test assembly doubles as a poec module: `poec.exe Security.Tests` loads it from beside
    /// poec.exe and calls this Main.
    /// </summary>
    public static class Program
    {
        public const int ExitCode = 42;

        public static int Main()
        {
            return ExitCode;
        }
    }
}
