/*
 * A map icon for a roadblock. On refresh it compares itself with the player's unlocked progress:
 * if equal it is the active roadblock and fills its indicator sprites with friend or quest
 * markers, if behind it is hidden, and if ahead it stays. It also spawns the map goblin once on
 * the current map. UnlockRoadBlock hides the UI, places a completed-roadblock node, and lets
 * Explode scatter the mesh into physics fragments, sink the icon, and finally invoke the caller's
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SocialModule;
using UnityEngine.Assertions.Comparers;
using UserInterface.System;

namespace UserInterface
{
    /// <summary>
    /// The Icon for a Roadblock on the Map.
    /// </summary>
	public class RoadBlockIcon : Icon
	{
		#region Inspector Variables

		[SerializeField]
		private List<SpriteRenderer> _indicators;

		[SerializeField]
		private GameObject _mesh;

		[SerializeField]
		private GameObject _fragments;

		[SerializeField]
		private ParticleSystem _particles;
        
		[SerializeField]
		private GameObject _uiParent;

		#endregion

		#region Events

		internal override void Open ()
		{
            PopupMachine.Spawn(new RoadblockPopup(_iconData), true);
        }
		
		#endregion


		internal override void Refresh ()
		{
			// Before a state is loaded the icon is left untouched, which also skips base.Refresh
			// and with it the locked status.
			if (StateMachine.State == null)
			{
				return;
			}

			// Level is zeroed so comparisons against UnlockedProgress use this roadblock at level
			// 0, the same way IsCurrent builds its value.
			_iconData.level = 0;

			if (_iconData.map == StorageMediator.UnlockedProgress.map)
			{
				StartCoroutine(SpawnGoblin());
			}
			
			if (_iconData.CompareTo(StorageMediator.UnlockedProgress) == 0)
			{
				SetAsActiveRoadblock ();	
			}
			else if (_iconData.CompareTo(StorageMediator.UnlockedProgress) < 0)
			{
				ClearRoadblock();
			}

			base.Refresh ();
		}

		private IEnumerator SpawnGoblin()
		{
			// The static Instance keeps repeated refreshes from spawning more than one goblin.
			if(!Goblin.Instance)
			{
				GameObject goblin = Resources.Load<GameObject>("Goblin");
				if(goblin != null)
				{
					goblin = Instantiate(goblin, this.transform.position + goblin.transform.position, goblin.transform.rotation) as GameObject;
				}
				Goblin.Instance = goblin.GetComponent<Goblin>();
				// Waits until the frame after instantiation before wiring up the animator and
				// skinned mesh renderer on the spawned hierarchy.
				yield return new WaitForEndOfFrame();
				yield return null;

				for(int i=0; i<goblin.transform.childCount; i++)
				{
					if(goblin.transform.GetChild(i).GetComponent<Animator>() != null) { Goblin.Instance.animator = goblin.transform.GetChild(i).GetComponent<Animator>(); }		
					Goblin.Instance.animator.applyRootMotion = true;
					Goblin.Instance.animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("GoblinMap");
				}
				Goblin.Instance.smr = goblin.transform.Find("Goblin(Clone)/Goblin").GetComponent<SkinnedMeshRenderer>();
				Goblin.Instance.initialised = true;
			}
		}

		private void SetAsActiveRoadblock ()
		{
			AssignFriendPics ();
		}

		private void AssignFriendPics()
		{
			if (!IsCurrent ())
			{
				return;
			}
			 
			// pull the data from the local cache
			List<string> list = ParseModule.GameStateController.GameState.RbFriendIDs;
			if (list == null){
				return;
			}

			// assign them to the sprite.
			for (int i = 0; i < Mathf.Min(_indicators.Count, list.Count); i++)
			{
				// Don't bother asking the API for this data - we own the asset!
				if (list[i] != "Quest"){
					// Entries other than the literal "Quest" go to a profile-picture lookup;
					// "Quest" entries get a bundled sprite with no network request.
					AssignFriendPic (i, list[i]);
				} else {
					AssignQuestIcons(i);
				}
			}
		}

		private void AssignQuestIcons(int i)
		{
			 _indicators[i].sprite = Resources.Load<Sprite>("UI/questCompleteIcon");
		}

		private void AssignFriendPic(int i, string id)
		{
			_indicators[i].sprite = Resources.Load<Sprite>("UI/defaultFriendAvatar");
			AssignFriendPic(_indicators[i], id);
		}

		private void AssignFriendPic(SpriteRenderer image, string id)
		{
			// The placeholder width is kept so the fetched picture can be scaled back to the same
			// on-screen width. Example: with a 128-pixel placeholder and a 256-pixel fetched
			// picture, the scale is divided by 2.
			float placeHolderWidth = image.sprite.texture.width;
			SocialNetwork.Service.RetrieveProfilePicture (id, delegate (Result result, Texture2D texture)
			{
				// The reply arrives later, and the renderer may have been destroyed by then; on an
				// error the default avatar stays.
				if (image == null){
					return;
				}

				if (string.IsNullOrEmpty(result.error))
				{
					image.sprite = SpriteTools.SpriteFromTexture (texture);
					image.transform.localScale /= image.sprite.texture.width/placeHolderWidth;
				}
			});
		}

		/// <summary>
		/// Clears the roadblock by hiding it.
		/// </summary>
		public void ClearRoadblock ()
		{
            gameObject.SetActive(false);
		}

		public void UnlockRoadBlock(global::System.Action callback)
		{
			_uiParent.SetActive(false);
			SpawnCompletedIcon();
			StartCoroutine (Explode (callback));	
		}

		private IEnumerator Explode(global::System.Action callback)
		{
			yield return new WaitForSeconds(0.8f);
			
			Goblin.Instance.Fall();
	
			_mesh.SetActive(false);
			// Disabling the collider stops further mouse clicks on the icon.
			GetComponent<Collider>().enabled = false;
			_fragments.SetActive(true);
			
			_particles.Play();
			
			// The explosion centre is the fragments' position jittered by up to 0.2 on each axis,
			// so each unlock scatters the pieces differently.
			Vector3 explosionPos = _fragments.transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f));
			
			for(int i=0; i < _fragments.transform.childCount; i++)
			{
				Rigidbody r = _fragments.transform.GetChild(i).GetComponent<Rigidbody>();
				r.AddExplosionForce(1200.0f, explosionPos, 2.0f);
			}

			yield return new WaitForSeconds(2f);

			float t = 0f;
			float startTime = Time.time;

			Vector3 initialPos = this.transform.position;

			for(int i=0; i < _fragments.transform.childCount; i++)
			{
				Rigidbody r = _fragments.transform.GetChild(i).GetComponent<Rigidbody>();
				// After two seconds the fragments stop responding to physics, so they move with
				// the icon as it sinks.
				r.isKinematic = true;
			}
			
			while(t < 1f)
			{
				// t is elapsed seconds, so the sink takes one second. Lerp clamps t: at 0.5
				// seconds the icon is 0.75 below its start, and it ends exactly 1.5 lower.
				t = Time.time - startTime;
				this.transform.position = Vector3.Lerp(initialPos, initialPos - new Vector3(0f, 1.5f, 0f), t);
				yield return null;
			}
			
			if (callback != null)
			{
				callback ();
			}
		}

		private IEnumerator FadeOut (global::System.Action callback)
		{
			float startTime = Time.time;
			
			float t = 0f;
			
			for (int i = 0; i < _indicators.Count; i++)
			{
				_indicators[i].gameObject.SetActive(false);
			}


			while (t < 1f)
			{
				t = (Time.time - startTime)/0.5f;
				yield return null;
			}
		
			if (callback != null)
			{
				callback ();
			}
		}

		private void SpawnCompletedIcon ()
		{
			GameObject completedRbNode = Resources.Load<GameObject>("CompletedRoadblockNode");
			Instantiate (completedRbNode, transform.position, new Quaternion ());
		}
	}
}
