/// <summary>
/// Push service platforms, numbered implicitly 0 to 6, so APNS is the default; NONE sits apart at
/// 99.
/// </summary>
public enum PlatformType {
    APNS,
    APNS_SANDBOX,
    ADM,
    GCM,
    BAIDU,
    wNS,
    MPNS,
    NONE = 99,
}
