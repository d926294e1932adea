/*
 * Sample screen for LogNCrash: its buttons initialize the library, throw a divide-by-zero through
 * a chain of four calls or a null array write, add or remove a custom field, and send an info
 * message.
 */
using UnityEngine;

using Toast.LogNCrash;


namespace Toast.LogNCrash {
	public class SampleScript : MonoBehaviour {

		private void Function1() {
			Function2();
		}

		private void Function2() {
			Function3();
		}

		private void Function3() {
			Function4();
		}

		private void Function4() {
			// values[0] and n are both 0, so the integer division throws DivideByZeroException
			// with Function1 through Function4 in the stack trace.
			int n = 0;
			int[] values = new int[1];
			values[0] = values[0] / n;
		}
		void OnGUI () {
		
			if (GUI.Button (new Rect (15, 0, 200, 80), "Init")) {

				LogNCrash.Initialize ();
				
			}
			
			if(GUI.Button(new Rect(15, 85, 200, 80), "DivideByZeroException")) {
				
				Function1 ();
			}

			if(GUI.Button(new Rect(15, 170, 200, 80), "NULLPointException")) {

				int[] arr = null;
				// Writing through a null array reference throws NullReferenceException.
				arr[0] = 1;
			}

			if(GUI.Button(new Rect(250, 85, 200, 80), "AddCustomField")) {
				
				LogNCrash.AddCustomField("AddCustomField", "Teltedex");
			}
			
			if(GUI.Button(new Rect(250, 170, 200, 80), "RemoveCustomField")) {
				
				LogNCrash.RemoveCustomField("AddCustomField");
			}

			if(GUI.Button(new Rect(250, 0, 200, 80), "SendMessage")) {
				
				LogNCrash.SendInfo("LogNCrash SendMessage");
			}

		}
		
	}

}
