/*
 * Hooks the runtime and Unity log callbacks, turns each event into a JSON record and posts it to
 * the configured collector over HTTP. Every report, whether it comes from the public level methods
 * or from the callbacks, goes through exceptionReport, which starts the LogNCrashReport coroutine
 * on the single persistent component. That coroutine fills device fields once and merges the
 * custom and system field tables into the record. When the device is offline it hands the entry to
 * LogNCrashQueue instead of sending it. Init needs LogNCrashSettings to hold an app key, version
 * and URI first.
 */
using System;
using System.Diagnostics;
using System.Collections;
using UnityEngine;

using System.Text;
using System.Collections.Generic;

namespace Toast.LogNCrash.Implementation
{
	public class LogNCrashManager : MonoBehaviour
	{
		private static readonly string UNITY_GAME_OBJECT_NAME = "LogNCrashManager";
		private static string UNITY_PLATFORM = "Unity-HTTP";
		/// <summary>
		/// Set by the first report after it fills device info, so FillDeviceInfo runs once per
		/// process.
		/// </summary>
		private static bool isPlugin_Init = false;
		private static bool isCrash = false;

		/* singleton */
		private static LogNCrashManager instance;
		public static LogNCrashManager Instance
		{
			get 
			{
				// Reuses a component already in the scene if there is one; otherwise creates a
				// named GameObject carrying it and keeps it across scene loads so its coroutines
				// keep running.
				if( instance == null )
				{
					instance = FindObjectOfType( typeof( LogNCrashManager ) ) as LogNCrashManager;

					if( !instance )
					{
						GameObject go = new GameObject();
						go.name = UNITY_GAME_OBJECT_NAME;
						instance = go.AddComponent( typeof( LogNCrashManager ) ) as LogNCrashManager;
						
						DontDestroyOnLoad( instance );
					}
				}

				return instance;
			}
		}
		/* singleton */

		public bool Init()
		{
			if (LogNCrashSettings.GetterAppKey == string.Empty || LogNCrashSettings.GetterVersion == string.Empty || LogNCrashSettings.GetterUri == string.Empty)
				return false;

			var domain = AppDomain.CurrentDomain;
			// Both callbacks are registered before the reachability check, so they stay registered
			// even when Init then returns false for lack of network.
			domain.UnhandledException += onUnresolvedExceptionHandler;
			Application.RegisterLogCallback(unity3dHandleException);



			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				UnityEngine.Debug.Log("LogNCrash Initialize Failed. (Application.internetReachability == NetworkReachability.NotReachable)");
				return false;
			}

			// LogNCrashReport turns the INIT type into an INFO record tagged with logType
			// NeloInit.
			Instance.exceptionReport ("INIT", "LogNCrash Init");

			return true;
		}

		// Exception Report
		private static void onUnresolvedExceptionHandler(object sender, UnhandledExceptionEventArgs args)
		{
			if ( args == null || args.ExceptionObject == null )
				return;

			if (!(args.ExceptionObject is Exception))
				return;

			Exception e = (Exception)args.ExceptionObject;
			StackTrace trace = new StackTrace(e, true);

			// Only the exception type name serves as the condition, so exceptions of one type with
			// the same trace count as duplicates.
			string strConditionWithReportType = e.GetType().ToString();
			string strStackTrace = trace.ToString();


			//Exception Duplication Check
			if (LogNCrashExceptionHandler.Instance.IsDuplication(strConditionWithReportType, strStackTrace))
				Instance.exceptionReport("FATAL", strConditionWithReportType, strStackTrace);
		}

		private static void unity3dHandleException(string condition, string stackTrace, LogType type)
		{
			// Exceptions and asserts are reported only on their first occurrence, errors and
			// warnings are sent every time without a trace, and other log types are ignored.
			if (type == LogType.Exception)
			{
				if (LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace))
					Instance.exceptionReport ("FATAL", condition, stackTrace);
			}
			else if (type == LogType.Assert)
			{
				if (LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace))
					Instance.exceptionReport ("ASSERT", condition, stackTrace);
			}
			else if (type == LogType.Error)
			{
				Instance.exceptionReport ("ERROR", condition);
			}
			else if (type == LogType.Warning)
			{
				Instance.exceptionReport ("WARN", condition);
			}
		}

		public void Info(string strMsg)
		{
			Instance.exceptionReport ("INFO", strMsg);
		}

		public void Debug(string strMsg)
		{
			Instance.exceptionReport ("DEBUG", strMsg);
		}

		public void Warn(string strMsg)
		{
			Instance.exceptionReport ("WARN", strMsg);
		}

		public void Fatal(string strMsg)
		{
			Instance.exceptionReport ("FATAL", strMsg);
		}

		public void Error(string strMsg)
		{
			Instance.exceptionReport ("ERROR", strMsg);
		}

		public void exceptionReport( string type , string condition , string stackTrace = null )
		{
			// StartCoroutine needs a live MonoBehaviour, which is why the static handlers reach
			// this through Instance.
			StartCoroutine ( LogNCrashReport (type , condition , stackTrace));
		}

		//Custom Fields
		public void AddCustomField(string key , string val)
		{
			LogNCrashCustomField.Instance._addField (key, val);
		}
		public void RemoveCustomField(string key)
		{
			LogNCrashCustomField.Instance._removeField (key);
		}		
		public void RemoveAllCustomFields()
		{
			LogNCrashCustomField.Instance._removeAll ();
		}

		//System Fields
		public void AddSystemField(string key , string val)
		{
			LogNCrashSystemField.Instance._addField (key, val);
		}
		public void RemoveSystemField(string key)
		{
			LogNCrashSystemField.Instance._removeField (key);
		}		
		public void RemoveAllSystemFields()
		{
			LogNCrashSystemField.Instance._removeAll ();
		}


		public void FillDeviceInfo()
		{
			// Removing before adding gives a fresh session identifier each time this runs.
			RemoveSystemField ("SessionID");
			AddSystemField ("SessionID", System.Guid.NewGuid ().ToString ());
			AddSystemField ("Unity", Application.unityVersion.ToString ());
			AddCustomField ("logSource","logncrash-log");

			AndroidJavaObject context = null;
			AndroidJavaObject activity = null;

			if (context == null)
			{
				using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					activity = player.GetStatic<AndroidJavaObject>("currentActivity");
				}

				// The Java plugin supplies the network operator name and country, which are stored
				// under the reserved Locale and CountryCode system keys.
				using (AndroidJavaClass plugin = new AndroidJavaClass ("com.nelo.logncrashplugins.NeloPlugin")) 
				{
					if (plugin != null)
					{
						context = plugin.CallStatic<AndroidJavaObject> ("instance");
						context.Call ("setContext", activity);

						AddSystemField( "Locale" , context.Call<string>("_getNetworkOperatorName"));
						AddSystemField( "CountryCode" , context.Call<string>("_getNetworkCountry"));
					}
				}
			}
		}

		public String GetFieldValue(string key)
		{
			return LogNCrashCustomField.Instance._getFieldValue (key);
		}

		// Report Coroutine
		public IEnumerator LogNCrashReport(string type , string condition , string stackTrace)
		{
			bool bCrash = false;
			bool bInit = false;

			// INIT is sent as INFO, and bInit marks that the finished JSON must gain logType
			// NeloInit.
			if (type == "INIT") {
				type = "INFO";
				bInit = true;
			}

			if (!isPlugin_Init) {
				FillDeviceInfo ();
				isPlugin_Init = true;
			}

			// Network Type
			string networkType = "Unknown";
			// With no network the entry is written to the file queue and nothing is sent.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				UnityEngine.Debug.Log ("Enququ-CM");
				LogNCrashQueue.Instance.Enqueue (type,condition,stackTrace);
			} else {
				string deviceModel = UnityEngine.SystemInfo.deviceModel;

				if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
					networkType = "Cellular";
				} else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
					networkType = "Wi-Fi";
				}

				// Log Format
				string logContent = "{\"body\":\"" + JSONObject.EncodeJsString(condition) + "\",\"projectName\":\"" + JSONObject.EncodeJsString(LogNCrashSettings.GetterAppKey) + "\",\"projectVersion\":\"" + JSONObject.EncodeJsString(LogNCrashSettings.GetterVersion) + "\",\"Platform\":\"" + JSONObject.EncodeJsString(UnityEngine.SystemInfo.operatingSystem.ToString()) + "\",\"DeviceModel\":\"" + JSONObject.EncodeJsString(deviceModel) + "\",\"NetworkType\":\"" + networkType + "\",\"NeloSDK\":\"" + UNITY_PLATFORM + "\",\"logLevel\":\"" + type + "\"";

				// A trace marks the report as a crash. ExceptionType takes the text before the
				// first colon, e.g. "NullReferenceException: Object reference" gives
				// NullReferenceException. Location takes the first trace line and DmpData the
				// whole message plus trace.
				if ( stackTrace != null )
				{
					AddSystemField ("ExceptionType", condition.Split(':')[0]);
					AddSystemField ("Location", stackTrace.Split('\n')[0]);
					AddSystemField ("DmpData", condition + "\n" + stackTrace);
				}

				// Custom fields go first, then system fields; the reserved-name check on custom
				// keys keeps them from repeating a core or system property name.
				logContent += LogNCrashCustomField.Instance._getCustomFieldResult();
				logContent += LogNCrashSystemField.Instance._getCustomFieldResult();

				logContent += "}";

				if (bInit) {
					// Re-parsing the finished string lets the extra property be added without
					// editing around the closing brace.
					JSONNode N = JSON.Parse (logContent);
					N ["logType"] = "NeloInit";
					logContent = N.ToString ();

					bInit = false;
				}

				// Remove
				if (stackTrace != null) {
					bCrash = true;

					// The three crash fields are dropped once the JSON is built so they do not
					// appear in later non-crash reports.
					RemoveSystemField ("ExceptionType");
					RemoveSystemField ("Location");
					RemoveSystemField ("DmpData");
				}

				// Http Send
				Dictionary<string, string> header = new Dictionary<string, string> ();
				header.Add ("Content-Type", "application/json");

				// URL Check
				string http = LogNCrashSettings.GetterUri;
				if (!http.StartsWith ("http://") && !http.StartsWith ("https://"))
					http = "http://";
				else
					http = string.Empty;

				string url = http + LogNCrashSettings.GetterUri + "/logncrash/v1/log";

				WWW www = new WWW (url, System.Text.Encoding.UTF8.GetBytes (logContent), header);
				yield return www; // 대기

				// Http Success Callback
				if (www.isDone && bCrash) { //If Crash Occured after Restart App
					RemoveSystemField ("SessionID");
					AddSystemField ("SessionID", System.Guid.NewGuid ().ToString ());

					Instance.exceptionReport ("INIT", "LogNCrash Auto Init");

					bCrash = false;
				}
			}
		}
	}
}
