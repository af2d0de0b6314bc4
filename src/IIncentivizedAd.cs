/*
 * Rewarded-ad contract: an availability check, set-up, and showing with a callback that receives
 * one AdResult.
 */
using System;

public enum AdResult {
    Finished,
    Skipped,
    Failed,
    NoneAvailable
}

public interface IIncentivizedAd
{
    bool IsAvailable();
    void Init();
    void ShowAd(Action<AdResult> callback);
}
