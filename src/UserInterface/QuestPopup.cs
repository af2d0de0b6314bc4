/*
 * Popup descriptor for a quest that loads either the complete or the regular quest UI, depending
 * on a flag. Begin hands the quest data to the control, and End loads the totem state with that
 * data for a completed quest.
 */
using UnityEngine;

namespace UserInterface {
	public class QuestPopup : UserInterface.System.Popup {
		
		private LevelData _questData;
		private bool _questComplete;
		
		public QuestPopup(LevelData data, bool questComplete = false) {
			_questComplete = questComplete;
			_questData = data;
		}
		
		protected override string UiToLoad {
			get { 
				if (_questComplete) {
					return "QuestCompletePopup";
				}
				return "QuestPopup"; 
			}
		}
		
		public override void Begin() {
			base.Begin();
			
			QuestPopupControl control = GetControl<QuestPopupControl>();
			
			if (control == null) {
				return;
			}
			
			control.SetData(_questData);
		}
		
		public override void End() {
			base.End();
			
			if (_questComplete) {
				UserInterface.System.StateMachine.LoadNewState(new TotemState(_questData));
				return;
			}
			
			if (UserInterface.System.StateMachine.State.GetType() != typeof(MapState)) {
				return;
			}
		}
		
	}
}
