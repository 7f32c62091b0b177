using UnityEngine;
using Xunit;

public class SmokeTests {
	[Fact]
	public void MenuStartsThroughMainMenuAwakeAndStart() {
		TestGame.Start();
		MainMenu menu = TestGame.Find<MainMenu>();
		Assert.NotNull(menu);
		Assert.True(System.IO.File.Exists("data"));
		menu.OnOptionsClick();
		Host.Frame();
		Assert.True(GameObject.Find("Options").activeInHierarchy);
	}
}
