// Stand-in for the ad SDK's ad kinds (ADType), used with SDKManager.LoadAD / PlayAD.
public enum ADType { Reward, Interstitial }
