/// <summary>
/// A hint booster with Id 2 that costs 6 gold. Buy adds the given amount of hints to the user's
/// virtual goods. Consume takes one away and shows a hint.
/// </summary>
public class BoosterHints : IBooster {
	public BoosterHints() {
		Init();
	}

	public int Id { get; set; }
	public string Name { get; set; }

	public int GoldCost { get { return 6; } }

	public void Init() {
		Id = 2;
		Name = "hint";
	}

	public void Consume() {
		ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.Hint, -1);
		HintVendor.ShowHint();
	}

    public void Buy(int amount = 1) {
		ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.Hint, amount);
    }
}
