// Stand-in for Google Play Games' real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer): a
// loopback room. Creating or accepting a game connects a room of the player and a mirror opponent;
// every message the player sends comes back to the listener on a later frame as the opponent's.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public class Participant
    {
        internal Participant(string participantId, string displayName, bool isAutomatch)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
            IsAutomatch = isAutomatch;
        }

        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }
        public bool IsAutomatch { get; private set; }
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener);
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void SendMessageToAll(bool reliable, byte[] data);
        void ShowWaitingRoomUI();
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
        Participant GetParticipant(string participantId);
        void LeaveRoom();
    }

    /// <summary>The room with a mirror opponent. Callbacks come through Engine.After(0, ...), never
    /// inside the game's own call.</summary>
    internal sealed class LoopbackRealTimeClient : IRealTimeMultiplayerClient
    {
        internal const string SelfId = "p_1";
        internal const string OpponentId = "p_2";
        internal const string OpponentName = "Mirror";

        RealTimeMultiplayerListener listener;
        int room;              // counts rooms, so callbacks of a left room are dropped
        bool connected;
        Participant self;
        Participant opponent;

        /// <summary>
        /// This stub ignores minOpponents and maxOpponents and always pairs one mirror opponent,
        /// whereas Play Games matches real players in that range.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Open(listener, true, "quick game, variant " + variant);
        }

        public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Open(listener, false, "invitation room, variant " + variant);
        }

        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            Open(listener, false, "invitation from the inbox");
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            Open(listener, false, "invitation " + invitationId);
        }

        void Open(RealTimeMultiplayerListener newListener, bool automatch, string what)
        {
            int thisRoom = ++room;
            listener = newListener;
            connected = false;
            self = new Participant(SelfId, Social.localUser.userName, false);
            opponent = new Participant(OpponentId, OpponentName, automatch);
            Debug.Log("[PlayGames] room " + thisRoom + ": " + what + ", opponent " + OpponentName);
            Engine.After(0f, () =>
            {
                if (room == thisRoom) listener.OnRoomSetupProgress(50f);
            });
            Engine.After(0f, () =>
            {
                if (room != thisRoom) return;
                connected = true;
                listener.OnRoomConnected(true);
            });
        }

        /// <summary>
        /// Play Games delivers the message to the other participants only; this stub returns it to
        /// the sender as the opponent's message.
        /// </summary>
        public void SendMessageToAll(bool reliable, byte[] data)
        {
            if (!connected) return;
            int thisRoom = room;
            byte[] copy = data == null ? null : (byte[])data.Clone();
            Engine.After(0f, () =>
            {
                if (room == thisRoom && connected) listener.OnRealTimeMessageReceived(reliable, OpponentId, copy);
            });
        }

        /// <summary>
        /// Shows nothing in this stub; Play Games opens its waiting room screen.
        /// </summary>
        public void ShowWaitingRoomUI() { }

        public List<Participant> GetConnectedParticipants()
        {
            return connected ? new List<Participant> { self, opponent } : new List<Participant>();
        }

        public Participant GetSelf() { return connected ? self : null; }

        public Participant GetParticipant(string participantId)
        {
            if (!connected) return null;
            if (participantId == SelfId) return self;
            if (participantId == OpponentId) return opponent;
            return null;
        }

        public void LeaveRoom()
        {
            if (listener == null) return;
            RealTimeMultiplayerListener leaving = listener;
            room++;
            connected = false;
            listener = null;
            Debug.Log("[PlayGames] left the room");
            Engine.After(0f, () => leaving.OnLeftRoom());
        }
    }
}
