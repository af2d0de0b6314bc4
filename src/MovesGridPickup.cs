/// <summary>
/// Pickup node that starts its GridPickup's fade timer and, when triggered, adds one allowed turn
/// and then destroys the pickup.
/// </summary>
public class MovesGridPickup : IGridPickup
{
    public GridPickup Pickup { get; set; }

	public void Init (GridPickup pickup, float duration) {
        Pickup = pickup;
        Pickup.StartTimer(duration);
	}
	
	public void TriggerPickup ()
	{
        Puzzle.Instance.AllowedTurns++;
        DestroyPickup();
	}

	public void DestroyPickup ()
	{
        Pickup.DestroyThisPickup();
	}
}
