/*
 * Holds no state; Dispose only tells the garbage collector to skip finalization.
 */
#nullable disable

using System;
using System.Security;

namespace NativeUtilities
{
    public class FilterSettingsHelper
    {
        public FilterSettingsHelper()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
