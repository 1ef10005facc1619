#nullable disable

using System.IO;

namespace NativeUtilities
{
    public class MDBCompactor
    {
        private const string JET_PROVIDER = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        /// <summary>
        /// The Jet engine writes the compacted copy beside the file, which then takes its place.
        /// </summary>
        public static void CompactDatabase(string databaseFile)
        {
            string compactedFile = databaseFile + ".compacted";
            new JRO.JetEngine().CompactDatabase(JET_PROVIDER + databaseFile, JET_PROVIDER + compactedFile);
            File.Delete(databaseFile);
            File.Move(compactedFile, databaseFile);
        }
    }
}
