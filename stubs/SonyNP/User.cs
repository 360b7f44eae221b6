// Stand-in for the NP toolkit's Sony.NP.User (console maker's online toolkit): the player is signed out and sign-in fails.
namespace Sony.NP
{
	public static class User
	{
		public static event Messages.EventHandler OnSignedIn;
		public static event Messages.EventHandler OnSignedOut;
		public static event Messages.EventHandler OnSignInError;

		static ResultCode s_cLastSignInError;

		public static bool IsSignedIn
		{
			get { return false; }
		}

		/// <summary>
		/// The sign-in service can't be reached: OnSignInError follows.
		/// </summary>
		public static ErrorCode SignIn()
		{
			Main.Post(delegate
			{
				s_cLastSignInError = new ResultCode("User", ErrorCode.NP_ERR_NOT_SIGNED_IN);
				Main.Raise(OnSignInError, "SignInError");
			});
			return ErrorCode.NP_OK;
		}

		public static ErrorCode GetLastSignInError(out ResultCode cResult)
		{
			cResult = s_cLastSignInError;
			return cResult.lastError;
		}
	}
}
