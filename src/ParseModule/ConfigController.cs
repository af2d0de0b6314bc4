/*
 * Holds the server-provided config in a static property and decides when it must be fetched again
 * and whether the local build is behind. The time of the last fetch is stored through FileIO as a
 * serialized DateTimeHolder under the name LastConfigFetch, so the refresh interval carries across
 * runs. RetrieveConfig stores each fetched result on Config and stamps the time.
 * ConfigFetchRequired compares that stamp with Config.ConfigRefreshInterval. Config must be set
 * before any method here is called, since each one reads it.
 */
using UnityEngine;
using System;
using Parse;

namespace ParseModule
{
  public static class ConfigController
  {
    public static ServerData.Config Config { get; set; }

    /// <summary>
    /// Each get reads the file from disk. When there is no file, the result is DateTime.MinValue,
    /// which ConfigFetchRequired treats as never fetched.
    /// </summary>
    static DateTime LastConfigRefresh
    {
      get
      {
        if(FileIO.FileExists("LastConfigFetch", string.Empty))
        {
          DateTimeHolder holder = FileIO.Deserialize<DateTimeHolder>(FileIO.ReadFromDisk<string>("LastConfigFetch", string.Empty));
          return holder.date;
        }
        else
          return DateTime.MinValue;
      }
      set
      {
        FileIO.WriteToDisk(FileIO.Serialize(new DateTimeHolder(value)), "LastConfigFetch", string.Empty);
      }
    }

    public static bool ConfigFetchRequired()
    {
      if (Log.Validate (Log.Type.Server, Log.Verbosity.Entry)) {
        Debug.Log ("ConfigController - ConfigFetchRequired()");
      }

      // The interval is in hours. With a value of 12, a fetch is required once more than 12 hours
      // have passed since the stored UTC stamp.
      TimeSpan interval = TimeSpan.FromHours (Config.ConfigRefreshInterval);

      if (LastConfigRefresh == DateTime.MinValue)
        return true;

      return (DateTime.UtcNow - LastConfigRefresh) > interval;
    }

    /// <summary>
    /// The result goes onto Config.ParseConfig instead of replacing Config, so Config must already
    /// exist. The callback runs only after the new stamp is written to disk.
    /// </summary>
    public static void RetrieveConfig(Action callback = null)
    {
      if (Log.Validate (Log.Type.Server, Log.Verbosity.Entry)) {
        Debug.Log ("ConfigController - RetrieveConfig()");
      }

      Server.RetrieveConfig(result =>
      {
        if (Log.Validate (Log.Type.Server, Log.Verbosity.Info)) {
          Debug.Log ("ConfigController - RetrieveConfig() - Config retrieved.");
        }

        Config.ParseConfig = result;
        LastConfigRefresh = DateTime.UtcNow;

        if(callback != null)
          callback();
      });
    }

    static string LocalVersion
    {
      get{ return Version.GetVersionInfo().version; }
    }

    public static bool VersionUpdateCheck(){
      if (LocalVersion == null || Config.BinaryVersion == null) {
        if(LocalVersion == null && Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
          Debug.Log ("ConfigController - VersionUpdateCheck() - No local version detected.");
        }

        if(Config.BinaryVersion == null && Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
          Debug.Log ("ConfigController - VersionUpdateCheck() - No config version detected.");
        }

        return false; // Can't compare versions without BOTH values.
      }

      // System.Version compares each component as a number, so 1.10.0 is newer than 1.9.0. A
      // string it cannot parse throws here.
      System.Version localVersion = new System.Version (LocalVersion);
      System.Version configVersion = new System.Version (Config.BinaryVersion);
      
      if (localVersion >= configVersion) {
        if (Log.Validate (Log.Type.Server, Log.Verbosity.Info)) {
          Debug.Log ("ConfigController - VersionUpdateCheck() - Version is up to date");
        }
        return false; // No update needed.
      }
      
      if (Log.Validate (Log.Type.Server, Log.Verbosity.Info)) {
        Debug.Log ("ConfigController - VersionUpdateCheck() - Version requires update");
      }

      return true; // Out of date! Needs update!
    }
  }
}
