using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The players' avatars, downloaded from the image URLs a turn gives, and the unread chat count.
/// </summary>
public class AvatarTests
{
	/// <summary>
	/// The second turn of CoreApp's game with the opponent's (player One's) and the device's
	/// (player Two's) image URLs.
	/// </summary>
	private static string Turn(string opponentImage, string deviceImage)
	{
		JObject turn = JObject.Parse(CoreApp.NewTurn());
		turn["Config"]["Players"][0]["ImageUrl"] = opponentImage;
		turn["Config"]["Players"][1]["ImageUrl"] = deviceImage;
		return turn.ToString(Formatting.None);
	}

	/// <summary>
	/// The avatar widget of a player, as the game scene's UI holds it.
	/// </summary>
	private static UITexture AvatarWidget(PlayerIndex player, Texture2D defaultImage)
	{
		GameObject face = new GameObject("Avatar" + player);
		face.SetActive(false);
		UITexture texture = face.AddComponent<UITexture>();
		UIAvatarImage widget = face.AddComponent<UIAvatarImage>();
		widget.player = player;
		widget.defaultAvatarImage = defaultImage;
		face.SetActive(true);
		return texture;
	}

	[Test]
	public void TurnPlayersImageIsDownloadedAndShownInTheirAvatar()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			server.Files["device.png"] = Loopback.Png(37, 23);
			Core.Send(Turn("", server.Url("device.png")));
			Assert.IsTrue(Loopback.Until(() => GameManager.Instance != null));
			UITexture shown = AvatarWidget(PlayerIndex.Two, null);

			Assert.IsTrue(Loopback.Until(() => shown.mainTexture != null && shown.mainTexture.width == 37));
			Assert.AreEqual(23, shown.mainTexture.height);
			Assert.AreEqual("1001", GameManager.avatars[1].playerId);
			Object.Destroy(shown.gameObject);
		}
	}

	[Test]
	public void FailedDownloadLeavesTheDefaultAvatarAndIsNotRetriedNextTurn()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			string turn = Turn(server.Url("missing.png"), "");
			Core.Send(turn);
			Assert.IsTrue(Loopback.Until(() => GameManager.Instance != null));
			Texture2D defaultImage = new Texture2D(64, 64);
			UITexture shown = AvatarWidget(PlayerIndex.One, defaultImage);

			Assert.IsTrue(Loopback.Until(() => GameManager.avatars[0].texture != null && GameManager.avatars[0].playerId == "2002"));
			Assert.AreEqual(8, GameManager.avatars[0].texture.width);
			Assert.AreSame(defaultImage, shown.mainTexture);
			Core.Send(turn);
			Assert.IsNull(Core.Gdk.GetAvatarForPlayerIndex(0).Req);
			Assert.AreEqual(1, server.Requests.Count);
			Object.Destroy(shown.gameObject);
		}
	}

	[Test]
	public void ChatUpdateShowsTheUnreadCountAndHidesTheBadgeAtZero()
	{
		GameObject badge = new GameObject("MessageCount");
		UILabel count = new GameObject("Count").AddComponent<UILabel>();
		count.transform.parent = badge.transform;
		UISprite background = new GameObject("CountBackground").AddComponent<UISprite>();
		background.transform.parent = badge.transform;
		badge.AddComponent<UIMessageCount>();

		Core.Send("{\"Message\":1011,\"Config\":{\"UnReadMessageCount\":1234}}");
		Assert.AreEqual("1,234", count.text);
		Assert.IsTrue(count.gameObject.activeSelf && background.gameObject.activeSelf);
		Core.Send("{\"Message\":1011,\"Config\":{\"UnReadMessageCount\":0}}");
		Assert.IsFalse(count.gameObject.activeSelf || background.gameObject.activeSelf);
		Object.Destroy(badge);
	}
}
