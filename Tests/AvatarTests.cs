/*
 * Sends turns whose players' image URLs point at a LoopbackHttp server, then waits with
 * Loopback.Until for the versus panel's avatar widgets to update. Turn rewrites only the two
 * ImageUrl fields of CoreApp's second turn, so the player ids and everything else stay as CoreApp
 * builds them. The chat test sends unread-count updates and the message that clears them, and
 * checks the pause panel's badge.
 */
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
	/// The avatar widget of a player on the versus panel.
	/// </summary>
	private static UITexture AvatarWidget(PlayerIndex player)
	{
		// The widget name joins the enum value's name, so PlayerIndex.Two looks up
		// VersusTwoAvatar.
		return GameObject.Find("VersusPanel").transform.FindChild("Versus" + player + "Avatar").GetComponent<UITexture>();
	}

	[Test]
	public void TurnPlayersImageIsDownloadedAndShownInTheirAvatar()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			// The 37 x 23 size lets the width and height checks tell the downloaded texture apart
			// from the default one.
			server.Files["device.png"] = Loopback.Png(37, 23);
			// Only the device player gets a URL the server holds.
			Core.Send(Turn("", server.Url("device.png")));
			Assert.IsTrue(Loopback.Until(() => GameManager.Instance != null));
			UITexture shown = AvatarWidget(PlayerIndex.Two);

			// The download finishes on a later frame, so the test polls for the texture instead of
			// checking it at once.
			Assert.IsTrue(Loopback.Until(() => shown.mainTexture != null && shown.mainTexture.width == 37));
			Assert.AreEqual(23, shown.mainTexture.height);
			// avatars[1] is the device player, and its id comes from the turn CoreApp builds.
			Assert.AreEqual("1001", GameManager.avatars[1].playerId);
		}
	}

	[Test]
	public void FailedDownloadLeavesTheDefaultAvatarAndIsNotRetriedNextTurn()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			// missing.png isn't in Files, so the server answers it with 404.
			string turn = Turn(server.Url("missing.png"), "");
			Core.Send(turn);
			Assert.IsTrue(Loopback.Until(() => GameManager.Instance != null));
			UITexture shown = AvatarWidget(PlayerIndex.One);

			// After the failure the avatar still records the player and an 8-pixel-wide texture,
			// while the widget keeps showing its defaultAvatarImage.
			Assert.IsTrue(Loopback.Until(() => GameManager.avatars[0].texture != null && GameManager.avatars[0].playerId == "2002"));
			Assert.AreEqual(8, GameManager.avatars[0].texture.width);
			Assert.AreSame(shown.GetComponent<UIAvatarImage>().defaultAvatarImage, shown.mainTexture);
			// Sending the same turn again must start no new request: Req stays null and the server
			// logs only the first one.
			Core.Send(turn);
			Assert.IsNull(Core.Gdk.GetAvatarForPlayerIndex(0).Req);
			Assert.AreEqual(1, server.Requests.Count);
		}
	}

	[Test]
	public void ChatUpdateShowsTheUnreadCountOnThePauseMenusChatButtonUntilTheChatIsDismissed()
	{
		Play.StartTurn(CoreApp.NewTurn());
		// An UnReadMessageCount of 3 is shown as is, while 1234 comes back as 1,234 with a group
		// separator.
		Core.Send("{\"Message\":1011,\"Config\":{\"UnReadMessageCount\":3}}");
		Device.Tap("PauseButton");
		Transform badge = GameObject.Find("PausePanel/ChatButton/MessageCount").transform;
		UILabel count = badge.FindChild("Count").GetComponent<UILabel>();

		Assert.AreEqual("3", count.text);
		Assert.IsTrue(count.gameObject.activeSelf && badge.FindChild("CountBackground").gameObject.activeSelf);
		Core.Send("{\"Message\":1011,\"Config\":{\"UnReadMessageCount\":1234}}");
		Assert.AreEqual("1,234", count.text);
		// Message 1021 hides both the count and its background.
		Core.Send("{\"Message\":1021}");
		Assert.IsFalse(count.gameObject.activeSelf || badge.FindChild("CountBackground").gameObject.activeSelf);
		Device.Tap("PausePanel/ResumeButton");
	}
}
