/*
 * Logs a user in through Server.LoginUser and hands the callback only whether the result was
 * successful.
 */
using UnityEngine;
using ParseModule.ServerData;

namespace ParseModule.Support
{
    public class LoginController
    {
        public static void Login(string username, string password,System.Action<bool> callback)
        {
            Server.LoginUser(username, password, result => callback(result.isSuccessful));
        }
    }
}
