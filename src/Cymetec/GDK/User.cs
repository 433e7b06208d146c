namespace Cymetec.GDK
{
	/// <summary>
	/// The user represents a local use in the local data store and contains the profile data as well.
	/// </summary>
	public class User 
	{
		public const string DebugSessionToken = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// Creates ThisUser when the type is first used, but a caller may later set it to another
		/// user or to null.
		/// </summary>
		static User()
		{
			if(User.ThisUser == null)
			{
				User.ThisUser = new User ();
			}
		}
		
		public static User ThisUser;
		
		public string SessionToken;
	}
}
