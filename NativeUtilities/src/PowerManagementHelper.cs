/*
 * Gives a lazily created shared instance whose methods report system or display activity through
 * native thread-execution-state calls with the system-required and display-required flags.
 */
#nullable disable

using System;

namespace NativeUtilities
{
    public class PowerManagementHelper
    {
        private static PowerManagementHelper singleton = null;

        public PowerManagementHelper()
        {
        }

        /// <summary>
        /// The first call creates the instance; the constructor is still public, so other instances
        /// can exist alongside it.
        /// </summary>
        public static PowerManagementHelper getInstance()
        {
            if (singleton == null)
            {
                singleton = new PowerManagementHelper();
            }

            return singleton;
        }
        public void SystemStillInUse()
        {
            NativeDefs.SetThreadExecutionState(NativeDefs.ES_SYSTEM_REQUIRED);
        }

        public void DisplayStillInUse()
        {
            NativeDefs.SetThreadExecutionState(NativeDefs.ES_DISPLAY_REQUIRED);

            // Set back to system required only so that the display can turn off
            NativeDefs.SetThreadExecutionState(NativeDefs.ES_SYSTEM_REQUIRED);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
