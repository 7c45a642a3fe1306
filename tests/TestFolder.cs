using System;
using System.IO;

/// <summary>
/// Temporary folders, and a windir whose DRAVARIO.config names the utilities and actions folders.
/// </summary>
public static class TestFolder
{
    public static string RepositoryRoot
    {
        get
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "DRAVARIO.slnx")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }

    public static string Create()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Sets windir to a new folder holding DRAVARIO.config and CustDBAccessConfig.xml, and returns
    /// the folder, where the action scripts go too.
    /// </summary>
    public static string CreateWindir(string configItems = "")
    {
        string folder = Create();
        File.WriteAllText(Path.Combine(folder, "DRAVARIO.config"), "<Configuration><DbConnect><UtilitiesPath>" + folder
            + "</UtilitiesPath><ActionsPath>" + folder + "</ActionsPath></DbConnect></Configuration>");
        File.WriteAllText(Path.Combine(folder, "CustDBAccessConfig.xml"), "<CustDBAccessConfig>" + configItems + "</CustDBAccessConfig>");
        Environment.SetEnvironmentVariable("windir", folder);
        return folder;
    }
}
