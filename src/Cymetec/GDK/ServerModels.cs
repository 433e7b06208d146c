/*
 * Provides carrier types that pair copied config, player and results fields with string-keyed
 * dictionaries, where Serialization stores per-game field values as JSON strings and reads them
 * back. Each constructor creates its dictionaries, so callers can add entries at once.
 */
using System;
using System.Collections.Generic;
using Cymetec.GDK;
using JsonFx.Json;

namespace Cymetec.GDK {
	public class SerializableConfig : TurnConfig<SerializablePlayer> {
		public Dictionary<string, System.Object> PersistedGameState;
		public SerializableConfig() {
			InitDictionaries();
		}

        private void InitDictionaries() {
            // The list is created here because PrepareConfigForSerialization adds players to it
            // after ShallowCopy, and ShallowCopy skips any field named Players, so the list is
            // never replaced.
            Players = new List<SerializablePlayer>();
            PersistedGameState = new Dictionary<string, System.Object>();
        }
	}

    public class SerializablePlayer : Player {
        public Dictionary<string, System.Object> PersistedPlayerState;
        public SerializablePlayer() {
            PersistedPlayerState = new Dictionary<string, System.Object>();
        }
        public SerializablePlayer(Player player) : base(player) {
            PersistedPlayerState = new Dictionary<string, System.Object>();
        }
    }

    public class SerializableResults : TurnResults {

        public Dictionary<string, Dictionary<string, Object>> UpdatePlayerState;
        public Dictionary<string, Dictionary<string, Object>> UpdateGameState;
        public SerializableResults() :  base() {
            InitDictionaries();
        }

        public Dictionary<string, Object> PlayerCopy {
            // Reads the "Copy" entry made in InitDictionaries; if that entry is removed, this
            // getter throws KeyNotFoundException.
            get { return UpdatePlayerState["Copy"]; }
        }

        public Dictionary<string, Object> GameCopy {
            get { return UpdateGameState["Copy"]; }
        }
        private void InitDictionaries() {
            UpdatePlayerState = new Dictionary<string, Dictionary<string, Object>>();
            UpdateGameState = new Dictionary<string, Dictionary<string, Object>>();
            UpdateGameState["Copy"] = new Dictionary<string, Object>();
            UpdatePlayerState["Copy"] = new Dictionary<string, Object>();
        }
    }
}
