/*
 * Wraps the Google Play Games real-time multiplayer API for two-player rooms and passes its
 * callbacks to the scene's MultiplayerManager. Each of the four room-entry methods creates a new
 * listener instance and stores it in sInstance. Each one also looks up the manager by the
 * "MultiplayerManager" tag, then asks the platform to create or join a room with that listener.
 * The platform later calls the listener methods, which turn participant ids into display names for
 * the shared static manager, so an entry method must run before any callback arrives.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class PlayGamesMultiPlayer : RealTimeMultiplayerListener
{
    /// <summary>
    /// Replaced on every room-entry call, so Instance returns the listener of the most recent room
    /// request.
    /// </summary>
    static PlayGamesMultiPlayer sInstance = null;

    /// <summary>
    /// Static and shared by all listener instances; it is set by the latest entry call or by the
    /// failure path in OnRoomConnected.
    /// </summary>
    static MultiplayerManager multiplayerManager;

    private PlayGamesMultiPlayer()
    {

    }

    /// <summary>
    /// Creates a room sending invites for game invitation.
    /// </summary>
    public static void CreateWithInvitationScreen()
    {
        sInstance = new PlayGamesMultiPlayer();

        multiplayerManager = GameObject.FindGameObjectWithTag("MultiplayerManager").GetComponent<MultiplayerManager>();

        // Trophies must be stored as an integer string; int.Parse runs before the try, so a bad
        // value throws to the caller instead of reaching OnInvitationScreenError. Integer division
        // already floors the result, e.g. 2500 trophies gives level 2.
        int multiplayerLevel = Mathf.FloorToInt(int.Parse(PlayerPrefs.GetString("Trophies")) / 1000);

        // Different levels have different automatch criterias
        uint variant = (uint)multiplayerLevel;

        try
        {
            // The two 1s are the minimum and maximum number of opponents, so the room has exactly
            // two players. Only exceptions thrown here reach OnInvitationScreenError; a room that
            // fails later is reported through OnRoomConnected(false).
            PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, variant, sInstance);
        }
        catch (Exception e)
        {
            Debug.LogError("Can't start Play Games Room: " + e);

            multiplayerManager.OnInvitationScreenError();
        }
    }

    /// <summary>
    /// Creates room based on the game mode. Players are automatched.
    /// </summary>
    public static void CreateQuickGame(int gameVariant)
    {
        sInstance = new PlayGamesMultiPlayer();

        multiplayerManager = GameObject.FindGameObjectWithTag("MultiplayerManager").GetComponent<MultiplayerManager>();

        try
        {
            // The variant comes straight from the caller, so only players requesting the same
            // variant are automatched together.
            PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, (uint)gameVariant, sInstance);
        }
        catch (Exception e)
        {
            Debug.LogError("Can't start Play Games Room: " + e);

            multiplayerManager.OnInvitationScreenError();
        }
    }

    /// <summary>
    /// Gets invitation from inbox and connect to the room.
    /// </summary>
    public static void AcceptFromInbox()
    {
        Debug.Log("PlayGamesMultiPlayer: Show invitation inbox.");

        sInstance = new PlayGamesMultiPlayer();

        multiplayerManager = GameObject.FindGameObjectWithTag("MultiplayerManager").GetComponent<MultiplayerManager>();

        // There is no try here, so an exception from the platform propagates to the caller.
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(sInstance);
    }

    /// <summary>
    /// Gets invitation by id and connect to the room.
    /// </summary>
    public static void AcceptInvitation(string invitationId)
    {
        Debug.Log("PlayGamesMultiPlayer: Accept received invitation.");

        sInstance = new PlayGamesMultiPlayer();

        multiplayerManager = GameObject.FindGameObjectWithTag("MultiplayerManager").GetComponent<MultiplayerManager>();

        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, sInstance);
    }

    /// <summary>
    /// Uses reliable delivery; SendUnreliableBytesToAll sends the same kind of payload without
    /// delivery guarantees.
    /// </summary>
    public static void SendReliableBytesToAll(byte[] bytes)
    {
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, bytes);
    }

    public static void SendUnreliableBytesToAll(byte[] bytes)
    {
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, bytes);
    }

    public static PlayGamesMultiPlayer Instance
    {
        get { return sInstance; }
    }

    /// <summary>
    /// Removes local player from room.
    /// </summary>
    public static void LeaveRoom()
    {
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();

        Debug.Log("PlayGamesMultiPlayer: leaving room...");
    }

    /// <summary>
    /// On success the pending invitations are cleared and the local player's name is passed on; on
    /// failure the current invitation is declined.
    /// </summary>
    public void OnRoomConnected(bool success)
    {
        if(success == true)
        {
            InvitationManager.Instance.Clear();

            multiplayerManager.OnRoomConnected(GetSelf().DisplayName);
        }
        else
        {
            InvitationManager.Instance.DeclineInvitation();

            // Looked up again by type rather than by tag before the failure is reported.
            multiplayerManager = GameObject.FindObjectOfType<MultiplayerManager>();

            multiplayerManager.OnRoomFailedConnecting();
        }
    }

    public void OnLeftRoom()
    {
        multiplayerManager.OnRoomLeft();
    }

    public void OnParticipantLeft(Participant participant)
    {
        
    }

    /// <summary>
    /// Each newly connected peer id is resolved to a participant to get its display name.
    /// </summary>
    public void OnPeersConnected(string[] peers)
    {
        foreach(string playerId in peers)
        {
            multiplayerManager.OnPlayerConnected(playerId, GetParticipant(playerId).DisplayName);
        }
    }

    public void OnPeersDisconnected(string[] peers)
    {
        foreach(string playerId in peers)
        {
            multiplayerManager.OnPlayerDisconnectedFromRoom(playerId, GetParticipant(playerId).DisplayName);
        }
    }

    /// <summary>
    /// Called repeatedly during setup; the percent is ignored and the waiting room UI is requested
    /// on every call.
    /// </summary>
    public void OnRoomSetupProgress(float percent)
    {
        PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // The sender's display name is looked up again for every received message.
        multiplayerManager.OnRealTimeByteArrayMessageReceived(isReliable, senderId, GetParticipant(senderId).DisplayName, data);
    }

    private Participant GetSelf()
    {
        return PlayGamesPlatform.Instance.RealTime.GetSelf();
    }

    private List<Participant> GetParticipants()
    {
        return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
    }

    private Participant GetParticipant(string participantId)
    {
        return PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
    }
}
