// Stand-in for the Jet engine's JRO.JetEngine (Jet Replication Objects), compiled into
// NativeUtilities: the engine is a Windows host this machine lacks. Compacting drops the free pages,
// here the zero bytes, at the end of the source database and writes the rest where it is told.
#nullable disable

using System;
using System.IO;

namespace JRO
{
    public class JetEngine
    {
        public void CompactDatabase(string SourceConnection, string Destconnection)
        {
            byte[] database = File.ReadAllBytes(DataSource(SourceConnection));
            int used = database.Length;
            while (used > 0 && database[used - 1] == 0)
            {
                used--;
            }
            using (FileStream compacted = new FileStream(DataSource(Destconnection), FileMode.CreateNew))
            {
                compacted.Write(database, 0, used);
            }
        }

        private static string DataSource(string connection)
        {
            foreach (string part in connection.Split(';'))
            {
                if (part.StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring("Data Source=".Length);
                }
            }
            throw new ArgumentException("No Data Source in " + connection);
        }
    }
}
