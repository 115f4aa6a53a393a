using Xunit;

public class SmokeTests
{
	[Fact]
	public void SpellsTheTutorialWord()
	{
		Harness.Start();
		Harness.PlayNextLevel();
		Harness.Wait(3f);
		Harness.Drag(Harness.Cell(2, 3), Harness.Cell(3, 3), Harness.Cell(4, 3));
		Harness.Wait(1f);
		Assert.NotNull(Harness.Find("\"30\""));
		Harness.NoErrors();
	}
}
