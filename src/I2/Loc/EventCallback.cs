/*
 * Sends MethodName to Target with Sender as argument, only in play mode; a missing receiver method
 * is ignored.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
    [Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target;
		public string MethodName = string.Empty;

		public void Execute (UnityEngine.Object Sender = null )
		{
			if (Target && Application.isPlaying)
				Target.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
		}
	}

}
