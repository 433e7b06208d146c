using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.GDK
{
    /// <summary>
    /// A slot holds the image path in File, the running request in Req and the finished texture in
    /// Tex.
    /// </summary>
    public class AvatarEntry
    {
        public AvatarEntry()
        {
            this.Reset();
        }
		
		public string File;
		
		public Texture2D Tex;
		
		public WWW Req;
		
		public void Reset()
		{
			this.Req = null;
			this.File = null;
			this.Tex = null;
		}
		
		public void Load(string file)
		{
            try
            {
                if (file.StartsWith("http"))
                {
                    this.Req = new WWW(file);
                }
                else
                {
                    this.Req = new WWW("file://" + file);
                }
            }
            catch( System.Exception e )
            {
                Logger.LogError( string.Format("AvatarEntry.Load: Could not load resource at path {0}.\nException message: {1}\nStack: {2}", file, e.Message, e.StackTrace), Logger.Channel.DEBUG | Logger.Channel.SERIALIZATION | Logger.Channel.LOCAL_PLAY | Logger.Channel.MESSAGING | Logger.Channel.CACHE | Logger.Channel.GAME_CALLBACKS | Logger.Channel.INVENTORY_COMMODITIES_IAP | Logger.Channel.STATE | Logger.Channel.ACHIEVEMENTS | Logger.Channel.ANALYTICS | Logger.Channel.STATS | Logger.Channel.ASSET_LOADING | Logger.Channel.PERFORMANCE );
            }
            this.File = file;
		}
    }

    public class AvatarManager : IManager
    {
        private List<AvatarEntry> _entries;

        public AvatarManager()
        {
            this._entries = new List<AvatarEntry>();
        }
		

        public delegate void UpdateAvatarHandler(AvatarEntry entry, int playerIndex);
        public AvatarManager.UpdateAvatarHandler UpdateAvatar;
		
		/// <summary>
		/// Each router key must already exist, because += reads the value first and a missing key
		/// throws KeyNotFoundException. Shutdown removes the same handler from the same three keys.
		/// </summary>
		public void Initialize(Dictionary<BridgeMessage, MessageHandler> messageRouter)
		{
			messageRouter[BridgeMessage.SyncInformation] += UpdateAvatarFromMessage;
			messageRouter[BridgeMessage.SyncPlayers] += UpdateAvatarFromMessage;			
			messageRouter[BridgeMessage.UpdatePlayer] += UpdateAvatarFromMessage;
		}

		public void Shutdown(Dictionary<BridgeMessage, MessageHandler> messageRouter)
		{
			messageRouter[BridgeMessage.SyncInformation] -= UpdateAvatarFromMessage;
			messageRouter[BridgeMessage.SyncPlayers] -= UpdateAvatarFromMessage;			
			messageRouter[BridgeMessage.UpdatePlayer] -= UpdateAvatarFromMessage;
		}
		
		private void UpdateAvatarFromMessage(BridgeMessage bridgeMessage, System.Collections.Hashtable eventDict)
		{
		}
		
		private void OnUpdateAvatar(AvatarEntry entry, int playerIndex)
		{
			if(this.UpdateAvatar != null)
			{
				this.UpdateAvatar(entry, playerIndex);
			}
		}

        public void UpdateAvatars(List<Player> players)
        {
			// The method returns without touching any slot when these Introspection flags hold.
			if ( (Introspection.Editor && !Introspection.SimulatorConnected) || Introspection.Local )
			{
				return;
			}
            // Slots only grow, so after players leave, the extra entries stay and keep their
            // textures.
            int playerDiff = (players).Count - this._entries.Count;
            AvatarEntry entry = null;
            if (playerDiff > 0)
            {
                for (int index = 0; index < playerDiff; index++)
                {
					
                    this._entries.Add(new AvatarEntry());
                }
            }
			string image = null;
			for (int i = 0; i < players.Count; i++)
			{
				image = players[i].ImageUrl;
				entry = this._entries[i];
				if (!string.IsNullOrEmpty(image))
				{
					// A new URL starts a load, while an unchanged URL with a loaded texture raises
					// the event again on every call.
					if (image != entry.File)
					{
						entry.Load(image);
					}
					else if (entry.Tex != null)
					{
						// An 8 by 8 texture is logged as corrupt and is not reported to listeners.
						if (entry.Tex.width == 8 && entry.Tex.height == 8)
						{
							Logger.LogError("AvatarManager: recieved corrupt avatar image (8 x 8)", Logger.Channel.DEBUG);
						}
						else
						{
							this.OnUpdateAvatar(entry, i);
						}
					}
				}
			}
        }

        public AvatarEntry GetAvatarForPlayerIndex(int playerIndex)
        {
            // The method returns null for a negative index or any index at or past the slot count.
            if (this._entries == null || playerIndex >= this._entries.Count || playerIndex < 0)
            {
                Logger.LogError("AvatarManager: GetAvatarForPlayerIndex: bad playerIndex = " + playerIndex, Logger.Channel.STATE);
                return null;
            }
            return this._entries[playerIndex];
        }

        public void Update()
        {
            if (this._entries != null)
            {
                AvatarEntry entry = null;
                for (int i = 0; i < this._entries.Count; i++)
                {
                    entry = this._entries[i];
                    if (entry.Req != null)
                    {
                        if (entry.Req.isDone)
                        {
                            try
                            {
                                // Req is cleared right after the read, so each finished request is
                                // consumed once, and a null texture raises nothing.
                                entry.Tex = entry.Req.texture;
                                entry.Req = null;
                                if (entry.Tex != null)
                                {
                                    this.OnUpdateAvatar(entry, i);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Logger.LogError(string.Format("AvatarEntry.Update: Cannot load data.\nException message: {0}\nStack: {1}", ex.Message, ex.StackTrace), Logger.Channel.STATE);
                            }
                        }
                    }
                }
            }
        }
    }
}
