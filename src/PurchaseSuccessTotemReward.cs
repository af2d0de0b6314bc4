/*
 * Animates a counting reward number and shows the icon that matches the reward type. Prepare
 * should run before Lerp: it picks the icon, adds the max-lives extra for life rewards, sets the
 * duration and puts the counter at its start value.
 */
using UnityEngine;

public class PurchaseSuccessTotemReward : MonoBehaviour {

	[SerializeField] private LerpIntText _lerpIntText;
	[SerializeField] private GameObject[] _icons;
	
	public void Lerp(TotemRewardPacket packet) {
		LerpBetween(packet.from, packet.to);
	}
	
	public void LerpBetween(int from, int to) {
		_lerpIntText.LerpBetween(from, to);
	}
	
	public void LerpTo(int to) {
		_lerpIntText.LerpTo(to);
	}
	
	public void Prepare(TotemRewardPacket packet) {
		SetType(packet.type);
		if (packet.type == TotemRewardPacket.Type.Life) {
			_lerpIntText.SetExtra(true, LifeTracker.MaxLives);
		}
		
		// The duration grows by 0.15 s for each unit gained, so a count from 2 to 5 takes 0.45 s.
		_lerpIntText.SetLerpTime((packet.to-packet.from) * 0.15f);
		_lerpIntText.SetTo(packet.from);
	}
	
	public void SetType(TotemRewardPacket.Type type) {
		SetType((int)type);
	}
	
	public void SetType(int type) {
		for (int i=0; i < _icons.Length; i++) {
			_icons[i].SetActive(i == type);
		}
	}
}
