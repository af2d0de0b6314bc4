/// <summary>
/// A reveal booster with Id 0 that costs 3 gold. Buy adds the given amount of reveal-location
/// goods. Consume takes one away and reveals the pickup's location.
/// </summary>
public class BoosterRevealPowerup : IBooster {
	public BoosterRevealPowerup() {
		Init();
	}

    public int Id { get; set; }
    public string Name { get; set; }

	public int GoldCost { get { return 3; } }

	public void Init() {
		Id = 0;
		Name = "reveal booster";
	}

	public void Consume() {
		ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.RevealLocation, -1);
		Pickups.Instance.RevealPickupLocation();
	}

    public void Buy(int amount = 1) {
		ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.RevealLocation, amount);
    }
}
