using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public static class Slots
{
	private const int _SLOT_COLUMNS = 3;
	public static ISlotItem slotPrize = null;
	private static int _WIN_CHANCE = ParseModule.ConfigController.Config.TotemWinChance;
	private static readonly List<ISlotItem> slotItems = new List <ISlotItem> () {
		new RewardSpins (I2.Loc.ScriptLocalization.Get ("RWRD_Spin"), 0, 30, 1),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_OneAcorn"), 1, 25, 1),
		new RewardExtraLife (I2.Loc.ScriptLocalization.Get ("RWRD_Refill"), 2, 15, 7),
		new RewardHint (I2.Loc.ScriptLocalization.Get ("RWRD_Hint"), 3, 10, 1),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_ThreeAcorn"), 4, 10, 3),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_FiveAcorn"), 5, 4, 5),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_TenAcorn"), 6, 3, 10),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_TwentyAcorn"), 7, 2, 20),
		new RewardAcorns (I2.Loc.ScriptLocalization.Get ("RWRD_FiftyAcorn"), 8, 1, 50)
	};
	private static List<int> _validSlotIds = new List<int> ();

	//grabs all the names of the slot prizes
	public static List<string> GetPrizeSpriteNames(){
		List<string> spriteNames = new List<string> ();
		for (int i = 0; i < slotItems.Count; i++) {
			spriteNames.Add (slotItems[i].Name);
		}
		return spriteNames;
	}

	//returns the material on request by I.D
	public static Material GetMatById(int id){
		return slotItems [id].rewardMat;
	}

	//returns the glow material on request by I.D
	public static Material GetMatGlowById(int id){
		return slotItems [id].rewardGlow;
	}

	//returns a random material from the list of SlotItems
	public static Material GetRandomMat(){
		int randomResult = UnityEngine.Random.Range (0, slotItems.Count);
		Material mat = slotItems[randomResult].rewardMat;
		if (mat == null) {
			Debug.Log ("looking for material on " + slotItems[randomResult].Name + "  " + randomResult);
		}
		return mat;
	}

	//called by Totemmachine, returns a list of the results of the spin from the machine to control the animations
	public static List<int> GetSlotResults(int columns = _SLOT_COLUMNS){
		_validSlotIds = new List<int> ();
		for (int i = 0; i < slotItems.Count; i++) {
			if (slotItems [i].SlotItemId != -1) {
				_validSlotIds.Add (slotItems[i].SlotItemId);
			}
		}
		List<int> resultingList = new List<int> ();
		int doWeWin = WinDetermination ();
		if (doWeWin != -1) {
			int result = WinCheck ();
			for (int i = 0; i < _SLOT_COLUMNS; i++) {
				resultingList.Add (result);
			}
			return resultingList;
		} else {
			return ReturnFalseList (_validSlotIds);
		}
	}

	//called by GetSlotResults, determines randomly within a set chance whether the player wins or not.
	private static int WinDetermination(){
		int randomResult = UnityEngine.Random.Range (1,101);
		if (randomResult <= _WIN_CHANCE) {
			return 1;
		} else {
			slotPrize = null;
			return -1;
		}
	}

	//called by GetSlotResults, determineds what kind of reward is won from the slotItems list
	private static int WinCheck(){
		slotPrize = null;
		int totalChance = 0;
		for (int i = 0; i < slotItems.Count; i++) {
			totalChance += slotItems [i].SequenceProbability;
		}

		int randomResult = UnityEngine.Random.Range (0, totalChance);
		int hold = 0;
		for (int i = 0; i < slotItems.Count; i++) {
			hold += slotItems [i].SequenceProbability;
			if (randomResult < hold) {
				slotPrize = slotItems [i];
				AnalyticsEventHandler.totemWin.FireEvent (slotPrize.Name);
				return slotItems [i].SlotItemId;
			}
		}
		return -1;
	}

	//checks whether every entry in the list matches the first one
	private static bool CheckList(List<int> list){
		for (int i = 1; i < list.Count; i++) {
			if (list [i] != list [0]) {
				return false;
			}
		}
		return true;
	}

	//called by TotemMachine, calls the reward's effects
	public static void ProcessSlotPrize () {
		if (slotPrize != null) {
			slotPrize.ProcessReward ();
			AnalyticsEventHandler.rewardGiven.FireEvent (slotPrize.Name);
			ParseModule.UserController.Save (null, true);
		}
	}

	public static bool CheckIfWon(int [] nums) {
		for (int i = 1; i < nums.Length; i++){
			if (nums[i] != nums[i-1]){
				return false;
			}
		}
		return true;
	}

	//called by GetSlotResults to randomly reset results until the player doesn't win, to enforce the chance rates.
	private static List<int> ReturnFalseList(List<int> validIds){
		List <int> returnedList = new List <int>();
		bool done = false;
		while (done == false) {
			returnedList = new List<int >();
			for (int i = 0; i < _SLOT_COLUMNS; i++) {
				returnedList.Add (validIds [UnityEngine.Random.Range (0, validIds.Count)]);
			}
			if(UnityEngine.Random.Range (0, 100) > 70){
				List <int> hold = returnedList;
				if(UnityEngine.Random.Range (0, 100) < 33){
					returnedList = new List<int>{ hold [0], hold [0], hold [2]};
				} else if (UnityEngine.Random.Range (0, 100) < 66){
					returnedList = new List<int>{ hold [0], hold [1], hold [1]};
				} else {
					returnedList = new List<int>{ hold [0], hold [1], hold [0]};
				}
			}
			bool valid = returnedList.All (x => x == returnedList [0]);
			done = !valid;
		}
		return returnedList;
	}

	//called by Totem Machine to check if the player has won a large prize
	public static bool IsLargeWin(){
		if (slotPrize != null) {
			int id = slotPrize.SlotItemId;
			if (id == 6 || id == 7 || id == 8) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}
}
