using System;

namespace Common.Plugin.Platform.Events
{
	#region File System Item event args instance
	/// <summary>
	/// Instance of an event for a file system item or shell "virtual" items
	/// </summary>
	public class FileSystemInfoEventArg : EventArgs
	{
		/// <summary>
		/// The path is fixed once constructed; Verb and Action can be set afterwards.
		/// </summary>
		public FileSystemInfoEventArg(string itemPath)
		{
		    this.ItemPath = itemPath;
		}
        public string ItemPath { get; private set; }
		public string Verb { get; set; }
		public string Action { get; set; }
	}
	#endregion
}
