/*
 * Carries a user's names, email, password and two paths; PluginManager passes it unchanged to each
 * matched plugin's Initialize.
 */
namespace Common.Plugin.Platform.Common
{
	public class UserContext
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
        public string AppDataPath { get; set; }
        public string TempPath { get; set; }
	}
}
