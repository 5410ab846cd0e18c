public class StartTests
{
    [Fact]
    public void BootShowsTheStartScreen()
    {
        using (PlayerRun run = new PlayerRun())
        {
            string shown = run.Play("show");
            Assert.Contains("screen Start(Clone)", shown);
            Assert.Contains("button Start(Clone)/m_uiLoginBtn", shown);
        }
    }
}
