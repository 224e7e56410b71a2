// Replacement for the app framework's SystemInfoTool: app settings (e.g. "version") from the table SystemInfo
// (Data/SystemInfo.txt, columns key and value).
public static class SystemInfoTool
{
    public static string GetSysInfo(string key)
    {
        return DataManager.GetData("SystemInfo").GetLineFromKey(key).GetString("value");
    }
}
