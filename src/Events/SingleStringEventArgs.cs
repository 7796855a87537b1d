/*
 * Event data that holds one string. The constructor stores it and Value reads or replaces it, so a
 * handler can change the string that later handlers see.
 */
using System;

namespace GlasshouseEngine.Events {
	/// <summary>
	/// Custom EventArgs to store a single string value.
	/// </summary>
	public class SingleStringEventArgs : EventArgs {
		private string _string;

		/// <summary>
		/// Constructor for the SingleStringEventArgs class.
		/// </summary>
		/// <param name="arg">The string that this class will store</param>
		public SingleStringEventArgs(string arg) {
			_string = arg;
		}

		/// <summary>
		/// Property used to access the item stored by the class
		/// </summary>
		public string Value {
			get { return _string; }
			set { _string = value; }
		}
	}
}
