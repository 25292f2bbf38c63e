using System.Net.NetworkInformation;

public static class Utilities
{
    /// <summary>
    /// True when a network interface other than loopback is up.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }
}
