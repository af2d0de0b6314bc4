/// <summary>
/// Pickup node that starts its GridPickup's fade timer and, when triggered, simply destroys the
/// pickup.
/// </summary>
public class TimedGridPickup : IGridPickup
{
    public GridPickup Pickup { get; set; }

    public void Init (GridPickup pickup, float duration) {
        Pickup = pickup;
        Pickup.StartTimer(duration);
	}
	
	public void TriggerPickup ()
	{
        DestroyPickup();
	}

	public void DestroyPickup ()
	{
        Pickup.DestroyThisPickup();
	}
}
