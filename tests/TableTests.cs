/// <summary>
/// Initialises CTBLInfo once, then spot-checks one lookup each from the UI, string, tank and
/// chapter tables.
/// </summary>
public class TableTests
{
    [Fact]
    public void BootLoadsEveryTableThroughTheLoader()
    {
        CTBLInfo.Inst.Init();
        Assert.Equal("UI/Start", CTBLInfo.Inst.GetUIInfo(CUIManager.EM_UIList.EM_UIList_Start).strPath);
        Assert.False(string.IsNullOrEmpty(CStringMgr.GetSString(CStringMgr.CONTENT.Common_OK)));
        Assert.NotNull(CTBLInfo.Inst.GetTank(1, 1));
        Assert.True(CTBLInfo.Inst.GetMaxChapterCount() >= 1);
    }
}
