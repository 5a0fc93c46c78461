using System.Linq;
using Assets.Plugins.ContactNative;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	static ServerData TwoMessages () => new ServerData {
		signedIn = "me",
		players = { World.Player ("me", "Me", 0, 0, "a", "b"), World.Player ("a", "Ann"), World.Player ("b", "Bob") },
		gifts = { new Message { from = "a", to = "me" }, new Message { from = "b", to = "a" } },
		requests = { new Message { from = "b", to = "me" } }
	};

	[Fact]
	public void AcceptLifeTakesTheGiftAndSendLifeAnswersTheRequest ()
	{
		ServerData data = World.Start (TwoMessages ());
		World.Run ("open CanvasGlobal/PopupMessages");
		Assert.Equal (new[] { "Ann sent you a life", "Bob asks you for a life" }, World.Texts ("CanvasGlobal/PopupMessages"));
		int lives = InitScript.Instance.lives;

		World.Run ("tap CanvasGlobal/PopupMessages/GiftFrom_a/AcceptLife");
		Assert.Equal (new[] { "b>a" }, data.gifts.Select (m => m.from + ">" + m.to));
		Assert.Equal (lives + 1, InitScript.Instance.lives);
		Assert.Null (World.Object ("CanvasGlobal/PopupMessages/GiftFrom_a"));

		World.Run ("tap CanvasGlobal/PopupMessages/RequestFrom_b/SendLife");
		Assert.Empty (data.requests);
		Assert.Equal (new[] { "b>a", "me>b" }, data.gifts.Select (m => m.from + ">" + m.to));
		Assert.Equal (lives + 1, InitScript.Instance.lives);
		Assert.Empty (World.Texts ("CanvasGlobal/PopupMessages"));
	}

	[Fact]
	public void TutorialPagesStopAtTheFirstAndTheLast ()
	{
		World.Start (TwoMessages ());
		Image image = World.Object ("CanvasGlobal/Tutorial/image").GetComponent<Image> ();
		World.Run ("open CanvasGlobal/Tutorial", "tap CanvasGlobal/Tutorial/Back");
		Assert.Equal ("sprites0", image.sprite.name);
		World.Run ("tap CanvasGlobal/Tutorial/Next");
		Assert.Equal ("sprites1", image.sprite.name);
		World.Run ("tap CanvasGlobal/Tutorial/Next", "tap CanvasGlobal/Tutorial/Next");
		Assert.Equal ("sprites2", image.sprite.name);
		World.Run ("tap CanvasGlobal/Tutorial/Back");
		Assert.Equal ("sprites1", image.sprite.name);
	}

	[Fact]
	public void RewardShowsTheChosenSprite ()
	{
		World.Start (TwoMessages ());
		World.Run ("open CanvasGlobal/Reward", "send CanvasGlobal/Reward SetIconSprite 1");
		Assert.Equal ("sprites1", World.Object ("CanvasGlobal/Reward/icon").GetComponent<Image> ().sprite.name);
	}

	[Fact]
	public void TargetHolderIsKeptAcrossSceneLoads ()
	{
		World.Start (TwoMessages ());
		Assert.Contains ("TargetHolder (kept on load)", World.Run ("show TargetHolder"));
	}
}
