using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void PlayLoadsTheGame()
	{
		Open("Main");
		Do("tap Play");
		Do("wait 1");
		Assert.Equal("Game", EngineHost.CurrentScene);
		Assert.NotNull(Find<CGameManager>());
	}
}
