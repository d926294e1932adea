/*
 * Stores log entries on disk while the device is offline and replays them later through
 * LogNCrashManager. Enqueue appends one JSON object per line to a file under the persistent data
 * path. Dequeue reads the file and reports entries from a saved position onward, then deletes the
 * file once every line has been handled. The position is kept in PlayerPrefs, so a replay cut
 * short does not resend earlier lines.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Toast.LogNCrash.Implementation
{
	public class LogNCrashQueue : MonoBehaviour 
	{
		private static readonly string UNITY_GAME_OBJECT_NAME = "LogNCrashQueue";
		public string fileName = "exception.txt";
		public string seekKey = "LogNCrashFileSeek";

		/* singleton */
		private static LogNCrashQueue instance;
		public static LogNCrashQueue Instance
		{
			get 
			{
				if( instance == null )
				{
					instance = FindObjectOfType( typeof( LogNCrashQueue ) ) as LogNCrashQueue;
					
					if( !instance )
					{
						GameObject go = new GameObject();
						go.name = UNITY_GAME_OBJECT_NAME;
						instance = go.AddComponent( typeof( LogNCrashQueue ) ) as LogNCrashQueue;

						DontDestroyOnLoad( instance );
					}
				}

				return instance;
			}
		}
		/* singleton */

		public void Enqueue(string type, string condition, string stacktrace = null)
		{
			Debug.Log (Application.persistentDataPath);
			Debug.Log ("Type : " + type);
			Debug.Log ("condition : " + condition);
			Debug.Log ("stacktrace : " + stacktrace);

			var fileStream = new FileStream (Path.Combine (Application.persistentDataPath, fileName), FileMode.Append, FileAccess.Write);
			StreamWriter streamWriter = new StreamWriter(fileStream);

			// Line breaks in the trace become <br> so each entry stays on one line, which Dequeue
			// relies on when it reads line by line.
			if(stacktrace != null)
				stacktrace = stacktrace.Replace ("\n","<br>");
			
			string content = "{\"type\":\"" + JSONObject.EncodeJsString(type) + "\",\"condition\":\"" + JSONObject.EncodeJsString(condition) +  "\",\"stacktrace\":\"" + JSONObject.EncodeJsString(stacktrace) +  "\"}";
			streamWriter.WriteLine(content);

			streamWriter.Flush();
			streamWriter.Close();
			fileStream.Close();
		}
		public void Dequeue()
		{
			List<string> fileData = new List<string>();

			//Read Type, Condition, Stacktrace Data from file
			if( File.Exists( Path.Combine(Application.persistentDataPath, fileName) ) )
			{
				var fileStream = new FileStream (Path.Combine (Application.persistentDataPath, fileName), FileMode.Open, FileAccess.Read);
				StreamReader streamReader = new StreamReader(fileStream);

				string strFileData = string.Empty;
				while (true) {
					strFileData = streamReader.ReadLine ();

					if (strFileData == null)
						break;

					fileData.Add (strFileData);
				}

				streamReader.Close();
				fileStream.Close();
			}

			int iSeek = PlayerPrefs.GetInt (seekKey, 0);
			if (fileData.Count != 0) {
				for (int i = fileData.Count, j = iSeek; j < i; j++) {
					
					JSONNode FileData = JSON.Parse (fileData[j]);

					string stacktrace = FileData["stacktrace"];
					if(stacktrace != null)
						stacktrace = stacktrace.Replace ("<br>","\n");

					UnityEngine.Debug.Log ("Type : " + FileData ["type"]);
					UnityEngine.Debug.Log ("condition : " + FileData ["condition"]);
					UnityEngine.Debug.Log ("stacktrace : " + stacktrace);
					// An entry with an empty trace is replayed without one, so the manager treats
					// it as a plain log rather than a crash.
					if (stacktrace == string.Empty) {
						UnityEngine.Debug.Log ("stacktrace is empty");
						LogNCrashManager.Instance.exceptionReport (FileData ["type"], FileData ["condition"]);
					} else {
						LogNCrashManager.Instance.exceptionReport (FileData ["type"], FileData ["condition"], stacktrace);
					}

					// The position is saved after each line, so a stop during replay resumes at
					// the next unsent line.
					iSeek++;
					PlayerPrefs.SetInt (seekKey, iSeek);
				}
			}

			// Once the position has passed every line, the file is deleted and the position reset
			// to 0; a nonzero position with no file also resets here, since File.Delete does
			// nothing for a missing file.
			if (iSeek >= fileData.Count && iSeek != 0) {
				File.Delete( Path.Combine(Application.persistentDataPath, fileName) );
				iSeek = 0;
				PlayerPrefs.SetInt (seekKey, iSeek);
			}
		}
	}
}
