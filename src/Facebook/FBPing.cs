/*
 * Reports whether the Facebook host answers a ping. It first consults Reachability, then resolves
 * the host name, starts a Unity Ping and blocks the calling thread until the ping completes or
 * about four seconds pass. Any exception gives false, and its text is kept in LastError.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Net;

namespace Facebook
{
    /**
     * Utility class to help facilitate pinging aspects of FB functionality.
     */
    public class FBPing
    {
        public static bool IsReachable
        {
            get
            {
                if (!Reachability.IsServerReachable)
                {
                    return false;
                }
                try
                {
                    int waitTime = 0;
                    // Only the first resolved address is pinged; an empty address list throws and
                    // is handled by the catch below.
                    string addr = Dns.GetHostEntry(Reachability.FacebookHostName).AddressList[0].ToString();

                    Ping pingReply = new Ping(addr);

                    // Polls every 10 ms, so there are at most 400 sleeps before giving up.
                    for (; !pingReply.isDone && waitTime < 4000; waitTime += 10)
                    {
                        Thread.Sleep(10);
                    }
                    
                    if (Log.Validate(Log.Type.Social, Log.Verbosity.Info))
                    {
                        Debug.Log("FBPing: " + (pingReply.isDone ? "Facebook Is Reachable" : "Facebook Not Reachable"));
                    }
                    return pingReply.isDone;
                }
                catch (Exception e)
                {
                    if (Log.Validate(Log.Type.Social, Log.Verbosity.Error))
                    {
                        Debug.Log("FBPing: Exception: " + e);
                    }
                    LastError = e.ToString();
                    return false;
                }
            }
        }

        public static string LastError { get; private set; }
    }
}
