/*
 * The local twin of ServerData.Support: purchases that failed, the ping record and the devices
 * played on (each a serialized DeviceInfo).
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class Support
    {
        public List<string> FailedPurchases;
        public int FailedPings;
        public float AveragePingTime;
        public List<string> Devices;

        /// <summary>
        /// Changes made since the last server save.
        /// </summary>
        public int Changes;
    }
}
