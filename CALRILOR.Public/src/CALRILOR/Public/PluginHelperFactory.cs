/*
 * Process-wide holder for one IPluginHelper. getPluginHelper returns null until setPluginHelper is
 * called, and a later set replaces it.
 */
namespace CALRILOR.Public
{
    public class PluginHelperFactory
    {
        private static IPluginHelper singleton;

        private PluginHelperFactory()
        {
        }

        public static IPluginHelper getPluginHelper()
        {
            return singleton;
        }

        public static void setPluginHelper(IPluginHelper pluginHelper)
        {
            singleton = pluginHelper;
        }
    }
}
