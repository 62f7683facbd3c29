using UnityEngine;
using UnityEngine.Networking.Match;
using System.Collections.Generic;

/// <summary>
/// The menu's internet part: hosting and finding games through the matchmaker, and the IMGUI
/// options drawn over the menu.
/// </summary>
public partial class MainMenu
{
    /// <summary>
    /// Creates a match named after the server; the manager's OnMatchCreate starts the host once the
    /// match exists.
    /// </summary>
    void ButtonHostInternet()
    {
        netManager.matchMaker.CreateMatch(serverName, 16, true, string.Empty, string.Empty, string.Empty, 0, 0, netManager.OnMatchCreate);
    }

    /// <summary>
    /// Runs every 2 seconds from Start; each call asks for the current list of matches.
    /// </summary>
    void CheckForMatchMakerGames()
    {
        if (!isStillSearchingForServerOnline)
        {
            return;
        }

        netManager.matchMaker.ListMatches(0, 20, string.Empty, false, 0, 0, OnMatchList);
    }

    /// <summary>
    /// The first match listed is joined, and the search stops; the manager's OnMatchJoined starts
    /// the client.
    /// </summary>
    void OnMatchList(bool _success, string _extendedInfo, List<MatchInfoSnapshot> _matches)
    {
        if (!_success || !isStillSearchingForServerOnline || _matches.Count == 0)
        {
            return;
        }

        isStillSearchingForServerOnline = false;
        netManager.matchMaker.JoinMatch(_matches[0].networkId, string.Empty, string.Empty, string.Empty, 0, 0, netManager.OnMatchJoined);
    }

    /// <summary>
    /// The Options button shows on the first menu in the place of Back. The search message blinks
    /// with isBlinkingAutoSearchMessage while the online search goes on.
    /// </summary>
    void OnGUI()
    {
        if (isFirstMenu)
        {
            if (GUI.Button(new Rect(10, Screen.height - 35, 150, 25), "Options"))
            {
                isFirstMenu = false;
                isOptionsMenu = true;
            }
        }

        OptionsMenu();
        GraphicsOptions();
        AudioOptions();
        ControlsOptions();
        BackButton();

        if (isStillSearchingForServerOnline && isBlinkingAutoSearchMessage)
        {
            GUI.Label(new Rect(Screen.width - 260, Screen.height - 35, 250, 25), "Searching for games online...");
        }
    }
}
