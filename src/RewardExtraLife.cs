/*
 * Defines a life prize for the totem slot machine. A quantity of 1 grants a single life and a
 * quantity of 7 refills lives. Both paths report the life count before and after in a popup.
 */
using UnityEngine;
using System;

public class RewardExtraLife : ISlotItem
{
		
	public RewardExtraLife (string name, int id, int probability, int quant) {
		quantity = quant;
		SlotItemId = id;
		SequenceProbability = probability;
		// Quantity 7 selects the refill assets rather than seven single lives. Other values leave
		// the name and materials null.
		switch (quant) {
		case 1:
			Name = I2.Loc.ScriptLocalization.Get ("RWRD_OneLife");
			rewardMat = Resources.Load<Material> ("TotemMats/Rewards/OneLife");
			rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/OneLife_Win");
			break;
		case 7:
			Name = I2.Loc.ScriptLocalization.Get ("RWRD_Refill");
			rewardMat = Resources.Load<Material> ("TotemMats/Rewards/RefillLives");
			rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/RefillLives_Win");
			break;
		}
	}

	public int SlotItemId { get; set; }
	public int SequenceProbability { get; set; }
	public string Name { get; set; }
	public int quantity { get; set; }
	public Material rewardMat { get; set; }
	public Material rewardGlow { get; set; }

	public void ProcessReward () {
		TotemRewardPacket reward = new TotemRewardPacket ();
		reward.type = TotemRewardPacket.Type.Life;
		// The life count is read before and after the change for the popup.
		reward.from = LifeTracker.Instance.Life;
		string reward_str = string.Empty;
		if (quantity == 1) {
			Debug.Log ("Adding one life.");
			LifeTracker.Instance.AddLife (quantity);
			reward_str = I2.Loc.ScriptLocalization.Get ("TOTEM_Life");
		} else if (quantity == 7) {
			Debug.Log ("Refilling lives.");
			LifeTracker.Instance.RefillLives ();
			reward_str = I2.Loc.ScriptLocalization.Get ("TOTEM_LifeRefill");
		}
		reward.to = LifeTracker.Instance.Life;
		UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup("totem_life", reward_str, reward));
	}
}
