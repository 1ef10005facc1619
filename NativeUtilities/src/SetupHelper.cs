/*
 * Holds no state; Dispose only tells the garbage collector to skip finalization.
 */
#nullable disable

using System;
using System.Data.Odbc;
using System.Windows.Forms;

namespace NativeUtilities
{
    public class SetupHelper
    {
        public SetupHelper()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
