/*
 * Stores support diagnostics on the local user's Support record: failed purchase entries, ping
 * figures copied from Reachability, and serialized device descriptions kept to one per model. Each
 * member reaches the record through UserController.LocalUser, so that user must already be loaded.
 * Failed purchases and new devices are saved at once through UserController.Save, while
 * RecordDiagnostics only writes into memory and is called by SaveLocalUser just before the file is
 * written.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ParseModule
{ 
	public static class SupportController 
	{
        public static LocalData.Support Support
        {
            get{ return UserController.LocalUser.Support; }
        }

        public static void RecordFailedPurchase(string failedPurchase, Action callback = null)
        {
            Support.FailedPurchases.Add(failedPurchase);
            UserController.Save(callback);
        }

        public static void RecordDiagnostics()
        {
            Support.FailedPings = Reachability.FailChecks;
            Support.AveragePingTime = Reachability.AverageTime;
        }

        public static void RecordSystemInfo(Action callback = null)
        {
            DeviceInfo currentDeviceInfo = new DeviceInfo
                                            {
                model           = SystemInfo.deviceModel, 
                cpu             = SystemInfo.processorType, 
                gpu             = SystemInfo.graphicsDeviceName,
                operatingSystem = SystemInfo.operatingSystem
            };

            List<string> currentDeviceModels = new List<string>();
            for(int i=0; i<Support.Devices.Count; i++)
            {
                currentDeviceModels.Add( FileIO.Deserialize<DeviceInfo>(Support.Devices[i]).model );
            }
            // Devices are matched on model alone, so a known model with a different CPU, GPU or OS
            // adds nothing. Only a new model bumps Changes and saves; otherwise the callback runs
            // directly.
            if( !currentDeviceModels.Contains( currentDeviceInfo.model ) )
            {
                Support.Devices.Add(FileIO.Serialize(currentDeviceInfo));
                Support.Changes++;

                UserController.Save(callback);
            }
            else if(callback != null)
            {
                callback();
            }
        }
    }


    public class DeviceInfo 
    {
        public string model;
        public string cpu;
        public string gpu;
        public string operatingSystem;
    }
}
