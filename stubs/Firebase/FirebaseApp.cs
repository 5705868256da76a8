// Stand-in for Firebase (Firebase, Firebase.Unity.Editor): the app object, which holds the database address it is given and contacts nothing.
namespace Firebase
{
	/// <summary>The default Firebase app.</summary>
	public sealed class FirebaseApp
	{
		/// <summary>The one app.</summary>
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

		/// <summary>The database address given by SetEditorDatabaseUrl (never contacted).</summary>
		internal string databaseUrl;

		FirebaseApp() { }
	}
}

namespace Firebase.Unity.Editor
{
	/// <summary>Editor settings of the app.</summary>
	public static class FirebaseEditorExtensions
	{
		/// <summary>Holds the database address; the local database stand-in ignores it.</summary>
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
		{
			app.databaseUrl = url;
		}
	}
}
