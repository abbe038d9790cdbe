/*
 * An IMGUI test screen for KoFacebookManager. On every OnGUI call it picks the init, login or
 * signed-in view from the manager's current state. It lets a tester send an integer score and
 * draws the user and each friend. OnScreenLogItem keeps a static list of messages, newest first,
 * and copies each one to the Unity console. DisplayLog draws the messages over the right quarter
 * of the screen and drops any that are more than five seconds old.
 */
namespace PrideLin.Social.Test
{
	using System.Collections.Generic;
	using UnityEngine;
	using System;

	public class KoFacebookTest : MonoBehaviour
	{
		private string enteredScore = string.Empty;

		private void OnGUI()
		{
			// InitCompleted is checked first, so IsLoggedIn is never asked before initialisation
			// has finished.
			if(!KoFacebookManager.Get.InitCompleted)
			{
				DrawInitState();
			}
			else
			{
				if(!KoFacebookManager.Get.IsLoggedIn())
				{
					DrawLoginState();
				}
				else
				{
					DrawAuthedState();
				}
			}

			OnScreenLogItem.DisplayLog();
		}

		private void DrawInitState()
		{
			if(GUILayout.Button("INIT", GUILayout.Width(200)))
			{
				OnScreenLogItem.Log("Initing...");
				KoFacebookManager.Get.Init();
			}
		}

		private void DrawLoginState()
		{
			// While a login is in progress the button is hidden and a label is shown instead,
			// which stops a second Login call.
			if(!KoFacebookManager.Get.IsLoggedIn()
				&& !KoFacebookManager.Get.IsLoggingIn)
			{
				if(GUILayout.Button("Log in", GUILayout.Width(200)))
				{
					OnScreenLogItem.Log("Logging in...");
					KoFacebookManager.Get.Login();
				}
			}
			else
			{
				if(KoFacebookManager.Get.IsLoggingIn)
				{		
					GUILayout.Label("Logging In...");
				}
			}
		}

		private void DrawAuthedState()
		{
			GUILayout.BeginHorizontal();

			GUILayout.BeginVertical();

			if(KoFacebookManager.Get.GetUser() != null)
			{
				DrawUser(KoFacebookManager.Get.GetUser());

				GUILayout.BeginVertical();

				enteredScore = GUILayout.TextField(enteredScore);

				if(GUILayout.Button("Submit New Score"))
				{
					int value = 0;
					// For example, "42" sends 42, while "4.2" or an empty field logs a parse
					// error. The field is cleared in both cases.
					bool valid = int.TryParse(enteredScore, out value);

					if(valid == true)
					{
						OnScreenLogItem.Log("Sending new score...");
						KoFacebookManager.Get.SendScore(value, SentScoreCallback);
					}
					else
					{
						OnScreenLogItem.LogError("Could not parse string \"" + enteredScore + "\" into an int");
					}

					enteredScore = string.Empty;
				}

				GUILayout.EndVertical();
			}

			GUILayout.EndVertical();

			GUILayout.BeginVertical();

			// The friend list is read from the manager on every GUI event, so new friends appear
			// as soon as they are added.
			for(int i = 0; i < KoFacebookManager.Get.Friends.Count; i++)
			{
				DrawUser(KoFacebookManager.Get.Friends[i]);
			}

			GUILayout.EndVertical();

			GUILayout.EndHorizontal();
		}

		private void DrawUser(FBFriend user)
		{
			GUILayout.BeginHorizontal("Box");
			{
				GUILayout.Box(user.ProfilePic());

				GUILayout.BeginVertical();
				{
					GUILayout.Label("ID: " + user.id);
					GUILayout.Label("NAME: " + user.GetName());
					GUILayout.Label("SCORE: " + user.score);
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndHorizontal();
		}

		private void SentScoreCallback(Facebook.Unity.IGraphResult response)
		{
			// Only a response whose Error is null counts as success. On success the raw Graph
			// result is logged and the user's score is loaded again.
			if(response.Error == null)
			{
				OnScreenLogItem.Log("Sent Score: " + response.RawResult);

				KoFacebookManager.Get.GetUser().LoadScore();
			}
			else
			{
				OnScreenLogItem.LogError("Error while sending score: " + response.Error);
			}
		}

		private class OnScreenLogItem
		{
			private static List<OnScreenLogItem> logList = new List<OnScreenLogItem>();

			private string message = string.Empty;
			private DateTime timeLogged = System.DateTime.Now;
			private LogType logType;

			public static void Log(string message)
			{
				Debug.Log(message);
				OnScreenLogItem logItem = new OnScreenLogItem();
				logItem.message = message;
				logItem.logType = LogType.LOG;
				logItem.timeLogged = System.DateTime.Now;

				// Inserting at index 0 puts the newest message at the top of the log column.
				logList.Insert(0, logItem);
			}

			public static void LogWarning(string message)
			{
				Debug.LogWarning(message);
				OnScreenLogItem logItem = new OnScreenLogItem();
				logItem.message = message;
				logItem.logType = LogType.WARNING;
				logItem.timeLogged = System.DateTime.Now;

				logList.Insert(0, logItem);
			}

			public static void LogError(string message)
			{
				Debug.LogError(message);
				OnScreenLogItem logItem = new OnScreenLogItem();
				logItem.message = message;
				logItem.logType = LogType.ERROR;
				logItem.timeLogged = System.DateTime.Now;

				logList.Insert(0, logItem);
			}

			public static void DisplayLog()
			{
				List<OnScreenLogItem> removeList = new List<OnScreenLogItem>();

				// The log area covers the right quarter of the screen. On a 1920-pixel-wide screen
				// it starts at x = 1440 and is 480 pixels wide.
				GUILayout.BeginArea(new Rect(Screen.width * .75f, 0, Screen.width * .25f, Screen.height));
				GUILayout.BeginHorizontal();
				{
					GUILayout.FlexibleSpace();
					GUILayout.BeginVertical();
					{
						GUILayout.FlexibleSpace();
						for(int i = 0; i < logList.Count; i++)
						{
							logList[i].DrawLogItem();

							// Track this item as an item to remove
							if((System.DateTime.Now - logList[i].timeLogged).TotalSeconds > 5f)
							{
								// Messages older than five seconds are still drawn on this call.
								// They are removed after the loop, so the list is not changed
								// while it is being read.
								removeList.Add(logList[i]);
							}
						}
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();

				// Clear out any items we said should be removed due to expired messages
				for(int i = 0; i < removeList.Count; i++)
				{
					logList.Remove(removeList[i]);
				}

			}

			public void DrawLogItem()
			{
				switch(logType)
				{
					case LogType.LOG:
					{
						// GUI.color is global state, so it is set for each message and reset to
						// white after the label; otherwise later GUI would be tinted too.
						GUI.color = Color.white;
					}
					break;

					case LogType.WARNING:
					{
						GUI.color = Color.yellow;
					}
					break;

					case LogType.ERROR:
					{
						GUI.color = Color.red;
					}
					break;
				}

				GUILayout.Label(message);

				GUI.color = Color.white;
			}

			public enum LogType
			{
				LOG,
				WARNING,
				ERROR,
			}
		}
	}
}
