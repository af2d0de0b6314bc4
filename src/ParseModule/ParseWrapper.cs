/*
 * Wraps the Parse SDK's Task-based calls for queries, object and user saves, login and signup,
 * Facebook linking, cloud functions and remote config behind callback-style methods. Most methods
 * start a Parse task and attach a ContinueWith continuation. The continuation builds a
 * ServerResult and posts the work to ThreadManager.SendToMainThread, so callers get their callback
 * on the main thread some time after the method has already returned. On failure, the result's
 * error comes from Server.ValidateException, and the exception also goes to Server.Exception
 * before the callback runs. The class keeps no fields of its own; login state lives in the SDK's
 * static ParseUser.CurrentUser, which several methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Parse;
using ParseModule.ServerData;

namespace ParseModule
{
	/// <summary>
	/// Holds no fields, so calls do not share state through this object and may overlap freely;
	/// each call captures its own result and callback in closures.
	/// </summary>
	public class ParseWrapper : IServer
	{
		#region Query
		
		/// <summary>
		/// Finds the first object of className whose field equals value and delivers it as payload;
		/// T1 is only the type of the compared value, while T2 decides the object type the query
		/// yields.
		/// </summary>
		public void FetchParseObject<T1, T2>(string className, string field, T1 value, Action<ServerResult<T2>> callback) where T2 : ParseObject
		{
			ParseQuery<T2> query = new ParseQuery<T2>(className);
			query = query.WhereEqualTo(field, value);
			
			// Kept as a typed local so that ContinueWith binds to the Task<T2> returned by
			// FirstAsync; the same layout repeats in FetchParseObjects and CountParseObject.
			Action<Task<T2>> continuation = (task) => 
			{
				// Created on the continuation's thread but only filled inside the main-thread
				// lambdas, which capture it; the callback therefore never sees a half-filled
				// result.
				ServerResult<T2> returnResult = new ServerResult<T2>();
				
				// A canceled task is handled as a failure just like a faulted one; a canceled task
				// carries no exception, so both Server calls get null in that case.
				if (task.IsFaulted || task.IsCanceled)
				{
					// Switching to the main thread here lets the callback touch Unity objects,
					// which Unity only allows from its main thread.
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = false;
						// The error is stored before the callback runs, so a callback that reads
						// error on failure always finds it set.
						returnResult.error = Server.ValidateException (task.Exception);
						Server.Exception (task.Exception);
					
						callback (returnResult);
					} );
				}
				else
				{	
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = true;
						returnResult.payload = task.Result;
					
						callback (returnResult);
					} );
				}
			};
			
			// Returns at once; the callback fires later, after the query completes, and never
			// during this call.
			query.FirstAsync().ContinueWith(continuation);
		}
		
		/// <summary>
		/// Matches every object whose field equals any element of value, e.g. a list of ids
		/// ["a","b"] returns the objects with either id; the result list may come back in any order
		/// the server chooses.
		/// </summary>
		public void FetchParseObjects<T1, T2>(string className, string field, List<T1> value, Action<ServerResult<IList<T2>>> callback) where T2 : ParseObject
		{	
			ParseQuery<T2> query = new ParseQuery<T2>(className);
			// WhereContainedIn takes the whole list, so one round trip covers all values instead
			// of one query per element.
			query = query.WhereContainedIn(field, value);
			
			Action<Task<IEnumerable<T2>>> continuation = (task) => 
			{
				ServerResult<IList<T2>> returnResult = new ServerResult<IList<T2>>();
				
				if (task.IsFaulted || task.IsCanceled)
				{
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = false;
						returnResult.error = Server.ValidateException (task.Exception);
						Server.Exception (task.Exception);
					
						callback (returnResult);
					} );
				}
				else
				{
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = true;
						// FindAsync yields an IEnumerable, so ToList copies it into a list to
						// satisfy the IList payload type; a null result passes through as null
						// rather than an empty list.
						returnResult.payload = (task.Result != null ? task.Result.ToList() : null);
					
						callback (returnResult);
					} );
				}
			};
			
			query.FindAsync().ContinueWith(continuation);
		}
		
		/// <summary>
		/// Counts matches instead of fetching them; it uses an untyped ParseObject query because no
		/// object is returned to the caller, only the integer count as payload.
		/// </summary>
		public void CountParseObject<T>(string className, string field, T value, Action<ServerResult<int>> callback)
		{
			ParseQuery<ParseObject> query = ParseObject.GetQuery(className).WhereEqualTo(field, value);

			Action<Task<int>> continuation = (task) => 
			{
				ServerResult<int> returnResult = new ServerResult<int>();
				
				if (task.IsFaulted || task.IsCanceled)
				{
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = false;
						returnResult.error = Server.ValidateException (task.Exception);
						Server.Exception (task.Exception);
					
						callback (returnResult);
					} );
				}
				else
				{	
					ThreadManager.SendToMainThread (()=>
					{
						returnResult.isSuccessful = true;
						returnResult.payload = task.Result;
					
						callback (returnResult);
					} );
				}
			};
			
			query.CountAsync().ContinueWith(continuation);
		}
		
		#endregion
		
		#region Save Parse
		
		/// <summary>
		/// Fire-and-forget save with no callback: the outcome is only written to the Unity log, and
		/// only when Log.Validate allows Server messages at Info level.
		/// </summary>
		public void SaveParseObject(ParseObject parseObject)
		{
			parseObject.SaveAsync().ContinueWith( (t) => {
				// Both branches need the same Log.Validate check, so when that check is false, a
				// successful save falls through to the else-if and nothing is logged either way.
				if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled && Log.Validate (Log.Type.Server, Log.Verbosity.Info)) {
					Debug.Log ("ParseWrapper : Parse object successfully saved.");
				}
				else if (Log.Validate (Log.Type.Server, Log.Verbosity.Info)) {
					Debug.Log ("ParseWrapper : Failed to save parse object.");
				}
			});
		}
		
		/// <summary>
		/// Same save as the overload above, but it reports the outcome to a callback; success
		/// carries no payload, since the saved object is the one the caller already holds.
		/// </summary>
		public void SaveParseObject(ParseObject parseObject, Action<ServerResult> callback)
		{
			parseObject.SaveAsync().ContinueWith( (t) => {
				ServerResult serverResult = new ServerResult();
				
				if (t.IsFaulted || t.IsCanceled)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
					
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						callback(serverResult);
					});
				}
			});
		}
		
		#endregion
		
		#region Save User
		
		/// <summary>
		/// Saves the user without a callback; only a faulted task is reported, to Server.Exception,
		/// while success and cancellation pass silently.
		/// </summary>
		public void SaveServerUser(ParseUser serverUser)
		{
			serverUser.SaveAsync().ContinueWith( (t) => 
			{
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						Server.Exception(t.Exception);	
					});
				}
			});
		}

		/// <summary>
		/// Callback form of the user save, with the same success and failure handling as
		/// SaveParseObject.
		/// </summary>
		public void SaveServerUser(ParseUser serverUser, Action<ServerResult> callback)
		{
			serverUser.SaveAsync().ContinueWith( (t) => 
			{
				ServerResult serverResult = new ServerResult();
				
				if (t.IsFaulted || t.IsCanceled)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						callback(serverResult);
					});
				}
			});
		}
		
		
		#endregion

		#region User
		
		/// <summary>
		/// Reads the SDK's cached user without contacting the server and logs its username when
		/// present.
		/// </summary>
		public ParseModule.ServerData.User FetchCurrentUser()
		{
			if (ParseUser.CurrentUser != null) {
				Debug.Log (ParseUser.CurrentUser.Username);
			}

			// The as cast returns null both when nobody is logged in and when the cached user is
			// not a ParseModule.ServerData.User instance.
			return ParseUser.CurrentUser as ParseModule.ServerData.User;
		}
		
		/// <summary>
		/// On success the callback gets no user object; callers read the logged-in user afterwards
		/// through FetchCurrentUser or IsUserLoggedIn.
		/// </summary>
		public void LoginUser(string username, string password, Action<ServerResult> callback)
		{
			ParseUser.LogInAsync(username, password).ContinueWith(t =>
			{
				ServerResult serverResult = new ServerResult();

				if (t.IsFaulted || t.IsCanceled)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
					
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// The callback is optional; when it is null the logout still runs, but its outcome,
		/// including any failure, is neither reported nor sent to Server.Exception.
		/// </summary>
		public void LogoutUser(Action<ServerResult> callback = null)
		{
			ParseUser.LogOutAsync().ContinueWith(t =>
			{
				if (callback != null)
				{
					// The result is built inside a main-thread lambda that posts a second
					// main-thread lambda, so the callback runs one dispatch later than in the save
					// methods.
					ThreadManager.SendToMainThread(()=>
					{
						ServerResult serverResult = new ServerResult();
						
						if (t.IsFaulted || t.IsCanceled)
						{
							ThreadManager.SendToMainThread(()=>
							{
								serverResult.isSuccessful = false;
								serverResult.error = Server.ValidateException(t.Exception);
								Server.Exception(t.Exception);
							
								callback(serverResult);
							});
						}
						else
						{
							ThreadManager.SendToMainThread(()=>
							{
								serverResult.isSuccessful = true;
								callback(serverResult);
							});
						}
					});
				}
			});
		}
		
		/// <summary>
		/// Signs up the given user object; like LogoutUser, the callback is reached through two
		/// nested SendToMainThread posts.
		/// </summary>
		public void SignUpUser(ParseUser serverUser, Action<ServerResult> callback)
		{
			serverUser.SignUpAsync().ContinueWith(t => 
			{
				ThreadManager.SendToMainThread(()=>
				{
				
					ServerResult serverResult = new ServerResult();
				
					if (t.IsFaulted || t.IsCanceled)
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = false;
							serverResult.error = Server.ValidateException(t.Exception);
							Server.Exception(t.Exception);
							
							callback(serverResult);
						});
					}
					else
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = true;
							callback(serverResult);
						});
					}
				});
			});
		}
		
		/// <summary>
		/// The returned task is not observed, so neither success nor failure of the reset request
		/// reaches the caller or Server.Exception.
		/// </summary>
		public void RequestPasswordReset(string email)
		{
			ParseUser.RequestPasswordResetAsync(email);
		}

		/// <summary>
		/// Checks only the locally cached user, so it can return true without any server round
		/// trip.
		/// </summary>
		public bool IsUserLoggedIn()
		{
			return ParseUser.CurrentUser != null;
		}
		
		#endregion 
		
		#region Facebook
		
		/// <summary>
		/// Logs in with a Facebook user id, access token and expiry; the result reaches the
		/// callback through two nested main-thread posts.
		/// </summary>
		public void LoginWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback)
		{
			ParseFacebookUtils.LogInAsync(userId, accessToken, accessTokenExpiry).ContinueWith(t =>
			{
				ThreadManager.SendToMainThread(()=>
				{
					ServerResult serverResult = new ServerResult();

					if (t.IsFaulted || t.IsCanceled)
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = false;
							serverResult.error = Server.ValidateException(t.Exception);
							Server.Exception(t.Exception);
						
							callback(serverResult);
						});
					}
					else
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = true;
							callback(serverResult);
						});
					}
				});	
			});	
		}
		
		/// <summary>
		/// Calls the same ParseFacebookUtils.LogInAsync as LoginWithFacebook with the same
		/// arguments, so the two methods behave identically here.
		/// </summary>
		public void SignUpWithFacebook(string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback)
		{		
			ParseFacebookUtils.LogInAsync(userId, accessToken, accessTokenExpiry).ContinueWith(t =>
			{
				ThreadManager.SendToMainThread(()=>
				{
					ServerResult serverResult = new ServerResult();

					if (t.IsFaulted || t.IsCanceled)
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = false;
							serverResult.error = Server.ValidateException(t.Exception);
							Server.Exception(t.Exception);
						
							callback(serverResult);
						});
					}
					else
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = true;
							callback(serverResult);
						});
					}
				});	
			});
		}
		
		/// <summary>
		/// Synchronous check on the given user object; no callback is involved.
		/// </summary>
		public bool IsLinkedWithFacebook(ParseUser serverUser)
		{
			return ParseFacebookUtils.IsLinked(serverUser);
		}
		
		/// <summary>
		/// Attaches Facebook credentials to an existing user; success carries no payload.
		/// </summary>
		public void LinkFacebookWithUser(ParseUser serverUser, string userId, string accessToken, DateTime accessTokenExpiry, Action<ServerResult> callback)
		{
			ParseFacebookUtils.LinkAsync(serverUser, userId, accessToken, accessTokenExpiry).ContinueWith(t =>
			{
				ThreadManager.SendToMainThread(()=>
				{
					ServerResult serverResult = new ServerResult();

					if (t.IsFaulted || t.IsCanceled)
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = false;
							serverResult.error = Server.ValidateException(t.Exception);
							Server.Exception(t.Exception);
						
							callback(serverResult);
						});
					}
					else
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = true;
							callback(serverResult);
						});
					}
				});	
			});
		}
		
		/// <summary>
		/// Removes the Facebook link from the given user; the result is routed like the link call.
		/// </summary>
		public void UnLinkFacebookWithUser(ParseUser serverUser, Action<ServerResult> callback)
		{
			ParseFacebookUtils.UnlinkAsync(serverUser).ContinueWith(t =>
			{
				ThreadManager.SendToMainThread(()=>
				{
					ServerResult serverResult = new ServerResult();
	
					if (t.IsFaulted || t.IsCanceled)
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = false;
							serverResult.error = Server.ValidateException(t.Exception);
							Server.Exception(t.Exception);
						
							callback(serverResult);
						});
					}
					else
					{
						ThreadManager.SendToMainThread(()=>
						{
							serverResult.isSuccessful = true;
							callback(serverResult);
						});
					}
				});	
			});
		}

		#endregion

		#region Cloud

		#region Void
		
		/// <summary>
		/// The CloudCall overloads differ only in the callback's type, which selects both the
		/// overload and the type the SDK decodes the function's result into; a lambda whose
		/// parameter type is not stated may match several overloads and fail to compile. Here the
		/// result is requested as string and discarded.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult> callback)
		{
			ParseCloud.CallFunctionAsync<string>(functionName, dict).ContinueWith(t => 
			{
				ServerResult serverResult = new ServerResult();
				// The cloud overloads test IsFaulted only; a canceled task takes the success
				// branch.
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						callback(serverResult);
					});
				}
			});
		}	
		
		#endregion

		#region Basic
		
		/// <summary>
		/// Decodes the cloud function's result as an int for the payload.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<int>> callback)
		{
			ParseCloud.CallFunctionAsync<int>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<int> serverResult = new ServerResult<int>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						// The payload is passed through Convert.ToInt32 before it is stored.
						serverResult.payload = Convert.ToInt32(t.Result);
						
						callback(serverResult);
					});
				}
			});
		}	
		
		/// <summary>
		/// Same flow as the int overload, with the result decoded as a float.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<float>> callback)
		{
			ParseCloud.CallFunctionAsync<float>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<float> serverResult = new ServerResult<float>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Same flow, with the result delivered as a string payload.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<string>> callback)
		{
			ParseCloud.CallFunctionAsync<string>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<string> serverResult = new ServerResult<string>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Same flow, with the result decoded as a single ParseObject.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<ParseObject>> callback)
		{
			ParseCloud.CallFunctionAsync<ParseObject>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<ParseObject> serverResult = new ServerResult<ParseObject>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		#endregion
		
		#region List
		
		/// <summary>
		/// Generic list form; T is given explicitly or inferred from the callback. For element
		/// types that also have a non-generic overload below, such as int or string, C# picks the
		/// non-generic method, because it prefers a non-generic candidate when the signatures
		/// otherwise tie.
		/// </summary>
		public void CloudCall<T> (string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<T>>> callback)
		{		
			Action<Task<IList<T>>> continuation = task =>
			{
				ServerResult<IList<T>> serverResult = new ServerResult<IList<T>>();
				if (task.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(task.Exception);
						Server.Exception(task.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = task.Result;
						
						callback(serverResult);
					});
				}
			};

			// The continuation is declared before the call, so ContinueWith binds to the
			// Task<IList<T>> overload.
			ParseCloud.CallFunctionAsync<IList<T>>(functionName, dict).ContinueWith(continuation);
		}
		
		#endregion

		#region Custom
		
		/// <summary>
		/// Decodes the result into an Announcement object for the payload.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<Announcement>> callback)
		{
			ParseCloud.CallFunctionAsync<Announcement>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<Announcement> serverResult = new ServerResult<Announcement>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});	
		}
		
		/// <summary>
		/// Decodes the result as a DateTime; on success the payload is exactly what the SDK
		/// produced, with no time-zone handling here.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<DateTime>> callback)
		{
			ParseCloud.CallFunctionAsync<DateTime>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<DateTime> serverResult = new ServerResult<DateTime>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload =t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Declares the callback with User but names ParseModule.ServerData.User in the body; both
		/// must resolve to the same type for the assignment to compile.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<User>> callback)
		{
			ParseCloud.CallFunctionAsync<ParseModule.ServerData.User>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<ParseModule.ServerData.User> serverResult = new ServerResult<ParseModule.ServerData.User>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}

		#endregion
		
		#region Special.
		
		/// <summary>
		/// Decodes the result as a list of byte arrays, one array per element the function returns.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<byte[]>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<byte[]>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<byte[]>> serverResult = new ServerResult<IList<byte[]>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Non-generic list overload for ints; it wins over CloudCall&lt;int&gt; when the callback
		/// type is ServerResult&lt;IList&lt;int&gt;&gt;.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<int>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<int>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<int>> serverResult = new ServerResult<IList<int>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Non-generic list overload for strings, which the compiler likewise prefers over the
		/// generic one.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<string>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<string>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<string>> serverResult = new ServerResult<IList<string>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		/// <summary>
		/// Decodes a four-level nested list of floats, e.g. payload[0][1][2][3] reaches a single
		/// value; the SDK must be able to convert the server's nested arrays to this exact shape.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<IList<IList<IList<float>>>>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<IList<IList<IList<float>>>>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<IList<IList<IList<float>>>>> serverResult = new ServerResult<IList<IList<IList<IList<float>>>>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}

		/// <summary>
		/// Decodes the result as a list of VirtualProduct objects.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<VirtualProduct>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<VirtualProduct>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<VirtualProduct>> serverResult = new ServerResult<IList<VirtualProduct>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}

		/// <summary>
		/// Decodes the result as a list of FiatProduct objects.
		/// </summary>
		public void CloudCall(string functionName, IDictionary<string, object> dict, Action<ServerResult<IList<FiatProduct>>> callback)
		{
			ParseCloud.CallFunctionAsync<IList<FiatProduct>>(functionName, dict).ContinueWith(t => 
			{
				ServerResult<IList<FiatProduct>> serverResult = new ServerResult<IList<FiatProduct>>();
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = false;
						serverResult.error = Server.ValidateException(t.Exception);
						Server.Exception(t.Exception);
						
						callback(serverResult);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{
						serverResult.isSuccessful = true;
						serverResult.payload = t.Result;
						
						callback(serverResult);
					});
				}
			});
		}
		
		#endregion
		
		#endregion

		#region Config
		
		/// <summary>
		/// Returns the SDK's cached config synchronously, without a network call; use
		/// RetrieveConfig to refresh it.
		/// </summary>
		public ParseConfig FetchConfig()
		{
			return ParseConfig.CurrentConfig;
		}
		
		/// <summary>
		/// Fetches a fresh config from the server and always hands the callback a config object, so
		/// the caller cannot tell a failed fetch from a successful one.
		/// </summary>
		public void RetrieveConfig(Action<ParseConfig> callback)
		{
			ParseConfig.GetAsync().ContinueWith((t) =>
			{
				if (t.IsFaulted)
				{
					ThreadManager.SendToMainThread(()=>
					{
						//error
						callback(ParseConfig.CurrentConfig);
						// Unlike the other methods, the exception is reported after the callback
						// has run, so the callback cannot rely on it having been reported yet.
						Server.Exception(t.Exception);
					});
				}
				else
				{
					ThreadManager.SendToMainThread(()=>
					{

						// On success the freshly fetched config is passed through, in place of the
						// cached one the failure branch uses.
						callback(t.Result);
					});
				}
			});
		}

		#endregion
	}
}
