/*
 * Carries one status message string to DataReceived subscribers, set only by the constructor.
 */
using System;

namespace velridex.DravaLix {
	public class ReceivedDataEventArgs : EventArgs {
		public string Data { get; private set; }

		public ReceivedDataEventArgs(string data) {
			Data = data;
		}
	}
}
