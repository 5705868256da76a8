// Stand-in for Firebase Auth (Firebase.Auth): every sign-in succeeds at once, without contacting anything.
using System.Threading.Tasks;

namespace Firebase.Auth
{
	/// <summary>A signed-in user.</summary>
	public sealed class FirebaseUser
	{
		internal FirebaseUser() { }
	}

	/// <summary>Signs in.</summary>
	public sealed class FirebaseAuth
	{
		/// <summary>The auth of the default app.</summary>
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		FirebaseAuth() { }

		/// <summary>A task, already completed, with the signed-in user.</summary>
		public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
		{
			return Task.FromResult(new FirebaseUser());
		}
	}
}
