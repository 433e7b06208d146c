/*
 * Computes the configuration for the next turn of a local game from the previous configuration and
 * that turn's results. ProgressGame takes the game's own config, results and player types from
 * Introspection and invokes GenericProgressGame with them through reflection. GenericProgressGame
 * shallow-copies the old config and advances the turn index. It then moves the fields listed by
 * Introspection from the results onto the config and the current player, passes the turn on and
 * sets the device's win or loss status.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;


namespace Cymetec.GDK
{
	public class LocalPlay
	{
		public static object ProgressGame( object oldConfig, TurnResults previousTurnResults )
		{
			// The generic method is found by its name string, so it must keep that name and stay
			// public and static to match these binding flags.
			return typeof( LocalPlay ).GetMethod( "GenericProgressGame", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public ).MakeGenericMethod(
				Introspection.CustomTurnConfigType,
				Introspection.CustomTurnResultsType,
				Introspection.CustomPlayerType
				).Invoke( null, new object[] { oldConfig, previousTurnResults } );
		}

		public static ConfigType GenericProgressGame<ConfigType, ResultsType, PlayerType>( ConfigType oldConfig, ResultsType previousTurnResults )
			where ConfigType : TurnConfig<PlayerType>, new()
			where ResultsType : TurnResults
			where PlayerType : Player
		{
			var newConfig = new ConfigType();

			Serialization.ShallowCopy( oldConfig, newConfig );
			newConfig.TurnEnded = false;

			// A null status in the results keeps the old config's status.
			newConfig.DeviceGameStatus = previousTurnResults.DeviceGameStatus ?? oldConfig.DeviceGameStatus;
			newConfig.WinningPlayerId = previousTurnResults.WinningPlayerId;
			newConfig.CurrentTurnIndex = oldConfig.CurrentTurnIndex + 1;

			// The new list holds the same player objects, so the field copies and turn flips below
			// also change the players seen through oldConfig.
			newConfig.Players = new List<PlayerType>();
			for ( int i = 0; i < oldConfig.Players.Count; i++ )
			{
				newConfig.Players.Add( oldConfig.Players[i] );
			}

            PlayerType currentPlayer = null;
            int playerIndex = 0;
            // The first player flagged IsPlayersTurn receives the per-player result fields copied
            // below; with none flagged, the first player does, as the turn was played as theirs.
            if( newConfig.Players.Count > 0 )
            {
                for( ; playerIndex < newConfig.Players.Count; playerIndex++ )
                {
                    if( newConfig.Players[playerIndex].IsPlayersTurn )
                    {
                        break;
                    }
                }

                if( playerIndex == newConfig.Players.Count )
                {
                    Logger.LogError( "LocalPlayer: A current player wasn't found.", Logger.Channel.LOCAL_PLAY | Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE );
                    playerIndex = 0;
                }

                currentPlayer = newConfig.Players[playerIndex];
            }
            else
            {
                Logger.LogError( "LocalPlay: Trying to progress player state with no players...", Logger.Channel.LOCAL_PLAY | Logger.Channel.GAME_CALLBACKS | Logger.Channel.STATE );
            }

			var fieldsToCopy = Introspection.ConfigCopyFields.Values;
			foreach( var field in fieldsToCopy )
			{
				// Each listed field is looked up by name on both types, so it must exist as a
				// public field on both the config type and the results type.
				typeof( ConfigType ).GetField( field.Name ).SetValue( newConfig, typeof( ResultsType ).GetField( field.Name ).GetValue( previousTurnResults ) );
			}

			var playerFieldsToCopy = Introspection.PlayerCopyFields.Values;
			foreach( var field in playerFieldsToCopy )
			{
				typeof( PlayerType ).GetField( field.Name ).SetValue( currentPlayer, typeof( ResultsType ).GetField( field.Name ).GetValue( previousTurnResults ) );
			}
			
			// Flips every player's flag: if A's flag is set and B's clear, B now has the turn. If
			// the winning player now has the turn, the status becomes won; if the winner does not,
			// it becomes lost; with no matching player it is left unchanged.
			for ( int i = 0; i < newConfig.Players.Count; i++ )
			{
				newConfig.Players[i].IsPlayersTurn = !newConfig.Players[i].IsPlayersTurn;

				if ( newConfig.WinningPlayerId == newConfig.Players[i].PlayerId && newConfig.Players[i].IsPlayersTurn )
				{
					newConfig.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceWon;
				}
				else if ( newConfig.WinningPlayerId == newConfig.Players[i].PlayerId && !newConfig.Players[i].IsPlayersTurn )
				{
					newConfig.DeviceGameStatus = (int)CymetecDeviceGameStatus.DeviceGameStatusDeviceLost;
				}
			}

			return newConfig;
		}
	}
}
