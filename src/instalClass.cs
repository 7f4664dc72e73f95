namespace Kalkulator1
{
    /// <summary>
    /// Facts about the installed program.
    /// </summary>
    public class instalClass
    {
        public static class Version
        {
            /// <summary>
            /// Version of the program's assembly, e.g. "1.0.0.0".
            /// </summary>
            public static string getVersion()
            {
                return typeof(instalClass).Assembly.GetName().Version.ToString();
            }
        }
    }
}
