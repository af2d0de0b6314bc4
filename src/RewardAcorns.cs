/*
 * Defines an acorn prize for the totem slot machine. The constructor chooses a localized name, a
 * normal material and a "_win" glow material from the quantity. ProcessReward credits the wallet
 * and shows a popup that reports the balance before and after.
 */
using System;
using UnityEngine;

public class RewardAcorns : ISlotItem{

	public RewardAcorns (string name, int id, int probability, int quant){
		quantity = quant;
		SlotItemId = id;
		SequenceProbability = probability;
		// Only the quantities 1, 3, 5, 10, 20 and 50 have a case. Any other quantity leaves Name,
		// rewardMat and rewardGlow null.
		switch (quant){
			case 1:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_OneAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add1Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add1Acorns_win");
				break;
			case 3:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_ThreeAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add3Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add3Acorns_win");
				break;
			case 5:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_FiveAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add5Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add5Acorns_win");
				break;
			case 10:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_TenAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add10Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add10Acorns_win");
				break;
			case 20:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_TwentyAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add20Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add20Acorns_win");
				break;
			case 50:
				Name = I2.Loc.ScriptLocalization.Get ("RWRD_FiftyAcorn");
				rewardMat = Resources.Load<Material> ("TotemMats/Rewards/Add50Acorns");
				rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/Add50Acorns_win");
				break;
		}
	}

	public int SlotItemId { get; set; }
	public int SequenceProbability { get; set; }
	public string Name { get; set; }
	public int quantity { get; set; }
	public Material rewardMat { get; set; }
	public Material rewardGlow { get; set; }

	public void ProcessReward(){
		// The achievement is told the amount before the wallet changes.
		AchievementTriggers.UnlockAcresOfAcorns (quantity);
		TotemRewardPacket reward = new TotemRewardPacket ();
		// The balance is read before and after the addition so the popup can show the change. For
		// example, a balance of 12 with quantity 5 gives from 12 and to 17.
		reward.from = ParseModule.WalletController.Wallet.Currency;
		reward.type = TotemRewardPacket.Type.Gold;
		Debug.Log ("Totem win! Rewarding "+quantity+" acorns to wallet.");
		ParseModule.WalletController.Wallet.Currency += quantity;
		reward.to = ParseModule.WalletController.Wallet.Currency;
		string reward_str = string.Format ("{0} {1}", quantity, I2.Loc.ScriptLocalization.Get ("GLOBAL_Acorns"));
		UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup("totem_acorn", reward_str, reward));
	}
}
