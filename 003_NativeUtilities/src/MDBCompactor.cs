#nullable disable


namespace NativeUtilities
{
    public class MDBCompactor
    {
        /// <summary>
        /// Has no body, so calling it leaves the database file unchanged.
        /// </summary>
        public static void CompactDatabase(string databaseFile)
        {
        }
    }
}
