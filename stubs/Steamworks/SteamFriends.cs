// Stand-in for Steamworks.NET's SteamUser and SteamFriends (Steamworks): one local user, with no friends.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUser
    {
        internal static readonly CSteamID Local = new CSteamID(76561198000000001);
        public static CSteamID GetSteamID() => Local;
    }

    public static class SteamFriends
    {
        internal static readonly Dictionary<CSteamID, string> Names = new Dictionary<CSteamID, string>
        {
            [SteamUser.Local] = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "Player",
        };

        public static string GetPersonaName() => Names[SteamUser.Local];
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => Names.TryGetValue(steamIDFriend, out var n) ? n : "[unknown]";
    }
}
