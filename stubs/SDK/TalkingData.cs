// Stand-in for the TalkingData analytics SDK: takes every call and records nothing.
public enum AccountType { REGISTERED }

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId) { }
}

public class TDGAAccount
{
    public static TDGAAccount Instance = new TDGAAccount();
    public static TDGAAccount SetAccount(string accountId) { return Instance; }
    public void SetAccountName(string name) { }
    public void SetAccountType(AccountType type) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
    public static void OnCompleted(string missionId) { }
    public static void OnFailed(string missionId, string cause) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnReward(double currencyAmount, string reason) { }
}
