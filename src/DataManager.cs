using Parse;
using ParseModule;
using ParseModule.ServerData;
using UnityEngine;

/// <summary>
/// Persistent object of the first scene: sets up what the rest of the game reads from the start.
/// </summary>
public class DataManager : MonoBehaviour
{
	private void Awake()
	{
		ThreadManager.Init();
		ConfigController.Config = new Config();

		ParseObject.RegisterSubclass<User>();
		ParseObject.RegisterSubclass<ParseModule.ServerData.Social>();
		ParseObject.RegisterSubclass<ParseModule.ServerData.GameState>();
		ParseObject.RegisterSubclass<Wallet>();
		ParseObject.RegisterSubclass<Support>();
		ParseObject.RegisterSubclass<Messages>();
		ParseObject.RegisterSubclass<FiatProduct>();
		ParseObject.RegisterSubclass<VirtualProduct>();
		ParseObject.RegisterSubclass<Announcement>();
		ParseObject.RegisterSubclass<ServerAsset>();

		Purchasing.Store.PurchaseSuccessEvent += UserController.Save;
		gameObject.AddComponent<LifeTracker>();
	}
}
