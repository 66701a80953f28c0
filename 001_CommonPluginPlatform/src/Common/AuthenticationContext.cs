/*
 * Holds a user's first, last and user names plus an untyped custom message object.
 */
namespace Common.Plugin.Platform.Common
{
	#region Authentication Information instance
	public class AuthenticationContext
	{
		public string Firstname { get; set; }
		public string LastName { get; set; }
		public string UserName {get;set;}
        public object CustomMessage { get; set; }
	}
	#endregion
}
