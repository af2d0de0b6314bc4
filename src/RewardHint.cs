/*
 * Defines a hint prize for the totem slot machine. The constructor picks the assets for 1, 3 or 6
 * hints. ProcessReward adds the hints through GameStateController and shows a popup that reports
 * the hint count before and after.
 */
using System;
using UnityEngine;
using ParseModule;

public class RewardHint : ISlotItem{

	public RewardHint(string name, int id, int probability, int quant){
		quantity = quant;
		SlotItemId = id;
		SequenceProbability = probability;
		// Any quantity other than 1, 3 or 6 leaves Name and both materials null.
		switch(quant){
		case 1:
			Name = I2.Loc.ScriptLocalization.Get ("RWRD_Hint");
			rewardMat = Resources.Load<Material>("TotemMats/Rewards/OneHint");
			rewardGlow = Resources.Load<Material>("TotemMats/Rewards/OneHint_Win");
			break;
		case 3:
			Name = I2.Loc.ScriptLocalization.Get ("RWRD_ThreeHint");
			rewardMat = Resources.Load<Material>("TotemMats/Rewards/Add3Hints");
			rewardGlow = Resources.Load<Material>("TotemMats/Rewards/Add3Hints_Win");
			break;
		case 6:
			Name = I2.Loc.ScriptLocalization.Get ("RWRD_SixHint");
			rewardMat = Resources.Load<Material>("TotemMats/Rewards/Add6Hints");
			rewardGlow = Resources.Load<Material>("TotemMats/Rewards/Add6Hints_Win");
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
		TotemRewardPacket reward = new TotemRewardPacket ();
		reward.type = TotemRewardPacket.Type.Hint;
		reward.from = GameStateController.GameState.Hints;
		Debug.Log ("Totem spin win! Reward " + quantity + "hints.");
		// Hints are added through the shared virtual-goods update. GameState.Hints is read on each
		// side of it to fill the packet.
		GameStateController.UpdateVirtualGoods (GameStateController.VirtualGoodType.Hint, quantity);
		reward.to = GameStateController.GameState.Hints;
		// The singular key is used only when quantity is 1. The localized text then acts as a
		// format string, with quantity passed as its argument.
		string str = quantity == 1 ? "BSTORE_Hint" : "BSTORE_Hints";
		string reward_str = string.Format (I2.Loc.ScriptLocalization.Get (str), quantity);
		UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup("totem_hint", reward_str, reward));
	}
}
