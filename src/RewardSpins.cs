/*
 * Defines the spin-token prize. Every quantity shares one name and one pair of materials.
 * ProcessReward adds the tokens, raises SpinsUpdatedEvent with the new total and shows a popup.
 */
using UnityEngine;

public class RewardSpins : ISlotItem
{
	/// <summary>
	/// This event is separate from TotemLever's event of the same name, so a subscriber to one is
	/// not notified by the other.
	/// </summary>
	public delegate void SpinsUpdated (int spins);
	public static event SpinsUpdated SpinsUpdatedEvent;

	public RewardSpins (string name, int id, int probability, int quant) {
		Name = I2.Loc.ScriptLocalization.Get ("RWRD_Spin");
		quantity = quant;
		SlotItemId = id;
		SequenceProbability = probability;
		rewardMat = Resources.Load<Material> ("TotemMats/Rewards/AddSpin");
		rewardGlow = Resources.Load<Material> ("TotemMats/Rewards/AddSpin_Win");
	}

	public int SlotItemId { get; set; }
	public int SequenceProbability { get; set; }
	public string Name { get; set; }
	public int quantity { get; set; }
	public Material rewardMat { get; set; }
	public Material rewardGlow { get; set; }

	public void ProcessReward () {
		TotemRewardPacket reward = new TotemRewardPacket ();
		reward.type = TotemRewardPacket.Type.Spin;
		reward.from = ParseModule.GameStateController.GameState.SpinTokens;
		ParseModule.GameStateController.UpdateVirtualGoods (ParseModule.GameStateController.VirtualGoodType.SpinToken, quantity);
		// The event fires after the tokens are added, so listeners receive the new total. Nothing
		// is raised when there are no subscribers.
		if (SpinsUpdatedEvent != null) {
			SpinsUpdatedEvent (ParseModule.GameStateController.GameState.SpinTokens);
		}

		reward.to = ParseModule.GameStateController.GameState.SpinTokens;
		string str = quantity == 1 ? "BSTORE_SpinToken" : "BSTORE_SpinTokens";
		string reward_str = string.Format (I2.Loc.ScriptLocalization.Get (str), quantity);
		UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup("totem_spin", reward_str, reward));
	}
}
