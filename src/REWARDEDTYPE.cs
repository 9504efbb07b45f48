/// <summary>
/// What a rewarded ad was watched for, as sent with "rewardedPlayed".
/// </summary>
public enum REWARDEDTYPE
{
    NONE,
    STAGE,
    INFINITE
}
