using Xunit;

public class FirstStartTests : GameTest
{
	[Fact]
	public void FirstStartMakesAnAccountAndShowsTheWelcome()
	{
		StartPhone();
		Until("welcomeText");
	}
}
