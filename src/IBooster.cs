/// <summary>
/// Booster contract with an id, name, gold cost, set-up, consumption and buying, one unit by
/// default.
/// </summary>
public interface IBooster {
	int Id { get; set; }
	string Name { get; set; }
	int GoldCost { get; }
	void Init();
	void Consume();
	void Buy(int amount = 1);
}
