/*
 * Builds a main menu in code with the launcher and the create, join and connect screens, then
 * drives their button handlers. It checks the room state together with which buttons, loaders,
 * player lists and counts show. Loader and button states are checked straight after a click, and
 * the room result only after the following frame. Rooms that other players host are seeded with
 * PhotonNetwork.AddPlayerToRoom, and removing players checks that the lists follow.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : SceneTest
{
    CreateLobbyMenu create;
    JoinLobbyMenu join;
    ConnectMenu connect;
    BaseMenu baseMenu;

    /// <summary>
    /// Each lobby screen gets its own player list, whose text holds one name per line.
    /// </summary>
    static ListPlayersLobby List(GameObject parent)
    {
        ListPlayersLobby list = MatchScene.Add<ListPlayersLobby>(parent, "listPlayersLobby");
        list.textPlayers = MatchScene.Add<Text>(list.gameObject, "textPlayers");
        return list;
    }

    /// <summary>The main menu with its launcher and the create, join and connect screens.</summary>
    void Build()
    {
        // Only connect is registered in BaseMenu.menus, and mainMenu starts hidden so the cancel
        // test can see it come back. Two frames run after activation before any test acts.
        MatchScene.Root("MultiplayerLauncher").AddComponent<MultiplayerLauncher>();
        GameObject canvas = MatchScene.Root("MainMenu");
        create = MatchScene.Add<CreateLobbyMenu>(canvas, "createLobby");
        create.inputFieldName = MatchScene.Add<InputField>(create.gameObject, "inputFieldName");
        create.buttonCreate = MatchScene.Add<Button>(create.gameObject, "buttonCreate");
        create.buttonLeave = MatchScene.Add<Button>(create.gameObject, "buttonLeave");
        create.imageLoader = MatchScene.Add<Image>(create.gameObject, "imageLoader");
        create.listPlayersLobby = List(create.gameObject);
        join = MatchScene.Add<JoinLobbyMenu>(canvas, "joinLobby");
        join.inputFieldName = MatchScene.Add<InputField>(join.gameObject, "inputFieldName");
        join.buttonJoin = MatchScene.Add<Button>(join.gameObject, "buttonJoin");
        join.buttonLeave = MatchScene.Add<Button>(join.gameObject, "buttonLeave");
        join.imageLoader = MatchScene.Add<Image>(join.gameObject, "imageLoader");
        join.listPlayersLobby = List(join.gameObject);
        connect = MatchScene.Add<ConnectMenu>(canvas, "connectMenu");
        connect.loader = MatchScene.Child(connect.gameObject, "loader");
        connect.textCountPlayers = MatchScene.Add<Text>(connect.gameObject, "textCountPlayers");
        baseMenu = canvas.AddComponent<BaseMenu>();
        baseMenu.mainMenu = MatchScene.Child(canvas, "mainMenu");
        baseMenu.mainMenu.SetActive(false);
        baseMenu.menus = new MenusMonoBehaviour[] { connect };
        MatchScene.Activate();
        Frames(2);
    }

    static bool Shows(Button button) => button.gameObject.activeSelf;

    [Fact]
    public void CreateMakesARoomForEightAndLeaveGoesBack()
    {
        Build();
        // With an empty name no room is made, even after a frame.
        create.CreateLobby();
        Frames(1);
        Assert.Null(PhotonNetwork.room);

        // While the request is pending the loader shows and both buttons hide. A frame later the
        // room exists with 8 places, the list holds only the local "Player", and Leave replaces
        // the loader.
        create.inputFieldName.text = "arena";
        create.CreateLobby();
        Assert.True(create.imageLoader.gameObject.activeSelf);
        Assert.False(Shows(create.buttonCreate) || Shows(create.buttonLeave));
        Frames(1);
        Assert.Equal(("arena", 8), (PhotonNetwork.room.Name, PhotonNetwork.room.MaxPlayers));
        Assert.True(Shows(create.buttonLeave) && !create.imageLoader.gameObject.activeSelf);
        Assert.Equal("Player", create.listPlayersLobby.textPlayers.text);

        // Leaving shows the loader at once. After a frame there is no room and Create is back.
        create.ClickLeaveFromLobby();
        Assert.True(create.imageLoader.gameObject.activeSelf);
        Frames(1);
        Assert.Null(PhotonNetwork.room);
        Assert.True(Shows(create.buttonCreate) && !Shows(create.buttonLeave));
    }

    [Fact]
    public void JoinEntersAnExistingRoomAndComesBackFromAMissingOrFullOne()
    {
        Build();
        // The third argument makes "full" a two-place room, which B then fills. "open" has one
        // player, Host.
        PhotonNetwork.AddPlayerToRoom("full", "A", 2);
        PhotonNetwork.AddPlayerToRoom("full", "B");
        PhotonNetwork.AddPlayerToRoom("open", "Host");

        // With no name, joining does not start, and the loader stays hidden.
        join.ClickJoinToLobby();
        Assert.False(join.imageLoader.gameObject.activeSelf);
        // A missing room and a full one both show the loader, then after a frame leave no room and
        // restore the Join button.
        foreach (string name in new[] { "nowhere", "full" })
        {
            join.inputFieldName.text = name;
            join.ClickJoinToLobby();
            Assert.True(join.imageLoader.gameObject.activeSelf);
            Frames(1);
            Assert.Null(PhotonNetwork.room);
            Assert.True(Shows(join.buttonJoin) && !join.imageLoader.gameObject.activeSelf);
        }

        join.inputFieldName.text = "open";
        join.ClickJoinToLobby();
        Frames(1);
        Assert.True(Shows(join.buttonLeave));
        // The list shows players in room order, the host before the local Player.
        Assert.Equal("Host\nPlayer", join.listPlayersLobby.textPlayers.text);
    }

    [Fact]
    public void PlayerListAndCountFollowPlayersWhoJoinOrLeave()
    {
        // After the tutorial or an offline match Photon is still offline.
        PhotonNetwork.offlineMode = true;
        Build();
        // Toggling the connect screen off and on shows its loader with the count hidden until a
        // room exists.
        connect.gameObject.SetActive(false);
        connect.gameObject.SetActive(true);
        Assert.True(connect.loader.activeSelf && !connect.textCountPlayers.gameObject.activeSelf);

        create.inputFieldName.text = "arena";
        create.CreateLobby();
        Frames(1);
        // The count reads players over the room's 8 places. It changes on each join or leave with
        // no frame in between, as does the create screen's list.
        Assert.Equal("1 / 8", connect.textCountPlayers.text);
        Assert.False(connect.loader.activeSelf);
        PhotonPlayer ann = PhotonNetwork.AddPlayerToRoom("arena", "Ann");
        PhotonNetwork.AddPlayerToRoom("arena", "Bob");
        Assert.Equal("Player\nAnn\nBob", create.listPlayersLobby.textPlayers.text);
        Assert.Equal("3 / 8", connect.textCountPlayers.text);
        PhotonNetwork.RemovePlayerFromRoom(ann);
        Assert.Equal("Player\nBob", create.listPlayersLobby.textPlayers.text);
        Assert.Equal("2 / 8", connect.textCountPlayers.text);
    }

    [Fact]
    public void CancelDisconnectsReturnsToTheMainMenuAndLogsTheEvent()
    {
        Build();
        Assert.True(PhotonNetwork.connected);
        // Console output is captured and Unity logging is switched on only for the cancel. The
        // finally block restores both even if the click throws.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        Debug.unityLogger.logEnabled = true;
        try
        {
            connect.ClickCancel();
            Frames(1);
        }
        finally
        {
            Console.SetOut(console);
            Debug.unityLogger.logEnabled = false;
        }
        Assert.False(PhotonNetwork.connected);
        Assert.False(connect.gameObject.activeSelf);
        Assert.True(baseMenu.mainMenu.activeSelf);
        // The analytics event name appears in the captured log. AnalyticsManager.instance is the
        // same object the generic singleton returns.
        Assert.Contains("ConnectMenu_Cancel", log.ToString());
        Assert.Same(AnalyticsManager.instance, Analytics.MonoSingleton<AnalyticsManager>.Instance);

        // After cancelling, creating a room still works within two frames. Joining then shows
        // Leave at once with no loader.
        create.inputFieldName.text = "arena";
        create.CreateLobby();
        Frames(2);
        Assert.Equal("arena", PhotonNetwork.room.Name);
        Assert.True(Shows(create.buttonLeave) && !create.imageLoader.gameObject.activeSelf);
        join.inputFieldName.text = "open";
        join.ClickJoinToLobby();
        Assert.True(Shows(join.buttonLeave) && !join.imageLoader.gameObject.activeSelf);
    }
}
