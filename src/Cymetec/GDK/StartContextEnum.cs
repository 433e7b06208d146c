/*
 * Tags what a game was started from. Every member has an explicit number, so members can be
 * reordered without changing stored values. Unknown is 0, the default.
 */
using System;

namespace Cymetec.GDK
{
    public enum StartContextEnum
    {
        Unknown = 0,
        Random = 1,
        PostGameRematch = 2,
        Username = 3,
        Friend = 4,
        RematchList = 5,
        BotInitiatedRematch = 6,
        BotRetentionChallenge = 7,
        BotSlowRandom = 8,
        AfterTurnOverlayFacebook = 9,
        AfterTurnOverlayRematchList = 10,
        AfterTurnOverlayStranger = 11,
        BotPromo = 12,
        FriendJoinPush = 13,
        NotificationInbox = 14,
        DeepLink = 15,
        TournamentStandings = 16,
        TournamentLeaderboards = 17,
        TournamentNewGameMenu = 18,
        TournamentTakeover = 19,
        TournamentTakeoverMoreInfo = 20,
        TournamentPostGame = 21,
        TournamentDeepLink = 22,
        TournamentMainMenu = 23,
        TournamentAfterTurn = 24,
        TournamentPromo = 25,
        BotChallengeRequested = 26,
        TournamentIncentivizedEntry = 27,
        LeaderboardPlayerChallenged = 28,
        TournamentReentry = 29,
        SinglePlayer = 30,
        FriendFinder = 31,
        /// <summary>
        /// Numbering jumps from 31 to 40 here. A cast from 32 to 39 gives a value that matches no
        /// named member.
        /// </summary>
        PhantomFacebookFriend = 40,
        PhantomNUXGame = 41,
    }
}
