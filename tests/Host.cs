/*
 * Gives plugin code under test its static environment. Start points SkinHelper at the test data's
 * skin folders and registers a transparent proxy as the IPluginHelper. Every call made on that
 * proxy arrives at Invoke.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CALRILOR.Public;

/// <summary>
/// The program that loads a plugin hands it an IPluginHelper; this one answers its directories.
/// </summary>
public class Host : RealProxy
{
    private readonly string installDirectory;
    private readonly string skinRootDirectory;

    private Host(string installDirectory, string skinRootDirectory) : base(typeof(IPluginHelper))
    {
        this.installDirectory = installDirectory;
        this.skinRootDirectory = skinRootDirectory;
    }

    public static string Data(string path)
    {
        // The path resolves under a data folder in the running domain's base directory; for
        // example, Data("keys/") gives <base>/data/keys/.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", path);
    }

    public static void Start()
    {
        SkinHelper.setSkinDirectories(Data("skin/Active"), Data("skin/Standard"));
        PluginHelperFactory.setPluginHelper((IPluginHelper)new Host(Data("keys/"), Data("skin/Active")).GetTransparentProxy());
    }

    public override IMessage Invoke(IMessage message)
    {
        IMethodCallMessage call = (IMethodCallMessage)message;
        // Only GetInstallDirectory is told apart by name; every other method called through the
        // proxy gets the skin root directory string.
        string result = call.MethodName == "GetInstallDirectory" ? installDirectory : skinRootDirectory;
        // With no out arguments, the ReturnMessage carries result back as the method's return
        // value.
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
    }
}
