/*
 * Shows a player's avatar on a UITexture and falls back to a default image. Awake installs the
 * default image and the shader mask, then subscribes to avatar updates. OnEnable (when autoRefresh
 * is set) and updates for this player both call OnRefresh, which picks the stored avatar or the
 * default.
 */
using UnityEngine;
using Cymetec.GDK;

public class UIAvatarImage : MonoBehaviour {
	public PlayerIndex player;
	public Texture2D defaultAvatarImage;
	public Texture2D avatarMaskImage;
	public bool autoRefresh = true;
	
	UITexture avatarWidget;
	
	private void Awake() {
	    avatarWidget = GetComponent<UITexture>();
		SetTexture(defaultAvatarImage, string.Empty);
		SetMaskTexture(avatarMaskImage);
		GameManager.OnUpdatePlayerAvatar += OnUpdatePlayerAvatar;
	}
	
	private void OnEnable() {
		if (autoRefresh) {
			OnRefresh();
		}
	}
	
	private void OnDestroy() {
	    GameManager.OnUpdatePlayerAvatar -= OnUpdatePlayerAvatar;
	}

    private void OnUpdatePlayerAvatar(PlayerIndex _player, string _playerId, Texture2D _texture) {
		if (_player != player) {
			return;
		}
        OnRefresh();
    }
	
	void OnRefresh() {
		if (GameManager.Instance != null) {	//the Instance can be NULL if this gets refreshed in Awake
			// In tournament games, player two's avatar widget is hidden instead.
			if (GameManager.GetGDK().IsTournament && player == PlayerIndex.Two) {
				avatarWidget.enabled = false;
				return;
			}
			
			
			string loggedInId = GameManager.Instance.GetPlayerId(player);
			Avatar avatar = GameManager.GetAvatar(player);
			// The default image is used when there is no texture, when either side is 8 pixels, or
			// when the stored avatar belongs to a different id than the logged-in player.
			if (avatar.texture == null || avatar.texture.width == 8 || avatar.texture.height == 8 || avatar.playerId != loggedInId) { // Player not logged in... show default avatar
				Logger.Log("> Resetting to default player id: " + loggedInId, Logger.Channel.DEBUG);
				SetTexture(defaultAvatarImage, string.Empty);
			} else {
				SetTexture(avatar.texture, loggedInId);
			}
			avatarWidget.enabled = true;
		}
	}
	
	
	void SetTexture(Texture2D _texture, string _playerId) {
		// A null texture leaves the current one in place, so a missing default keeps whatever was
		// shown before.
		if (_texture != null) {
			avatarWidget.mainTexture = _texture;
		}
		Logger.Log(" > SetTexture for Avatar: " + _playerId, Logger.Channel.DEBUG);
	}
	
	void SetMaskTexture(Texture2D _texture) {
		if (_texture != null) {
			avatarWidget.material.SetTexture("_MaskTex", _texture);
		}
	}
}
