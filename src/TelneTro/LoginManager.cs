/*
 * Tracks sign-in state in a lazily created singleton and passes sign-in, silent sign-in and
 * sign-out requests to the native SmartGlassController layer. Each request sets a busy flag before
 * calling NativeLogin. The shared loginStateChanged handler then clears every flag, updates
 * _isSignedIn from the reported state and calls each queued callback once, telling it whether the
 * user cancelled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelneTro
{
	class LoginManager
	{
		private bool _isSigningIn = false;
		private bool _isAutoLogin = false;
		private bool _isSigningOut = false;

		public bool _isSignedIn = false;
		public bool _didSkipSignIn = false;

		private LoginManager()
		{
		}

		/// <summary>
		/// Created on first access to Instance and reused afterwards.
		/// </summary>
		private static LoginManager sLoginManager = null;
		public static LoginManager Instance
		{ get {
			if( sLoginManager == null )
			{
				sLoginManager = new LoginManager();
			}
			return sLoginManager;
		} }

		public bool isLoginActionRunning()
		{
			return ( _isSigningIn || _isSigningOut );
		}


		public bool isAutoLoginRunning()
		{
			return ( _isSigningIn || _isAutoLogin );
		}

		public bool isSigningIn()
		{
			return _isSigningIn;
		}

		public bool isSigningOut()
		{
			return _isSigningOut;
		}

		public delegate void LoginStateChangedCallback( bool didUserCancel );
		private List<LoginStateChangedCallback> _callbacks = new List<LoginStateChangedCallback>();
		/// <summary>
		/// Queues the callback and starts a silent sign-in; isAutoLoginRunning stays true until
		/// loginStateChanged clears both flags.
		/// </summary>
		public void autoLogin( LoginStateChangedCallback callback )
		{
			_callbacks.Add( callback );

			_isSigningIn = true;
			_isAutoLogin = true;
			SmartGlassController.getInstance().NativeLogin( SmartGlassController.LoginAction.LogInSilent, TFConfig.SANDBOX_ID , loginStateChanged );
		}

		public void CancelLoginAction()
		{
			if( _isSigningIn )
			{
				SmartGlassController.getInstance().NativeCancelLoginAction();
			}
		}

		internal void doLogin( LoginStateChangedCallback callback )
		{
			_callbacks.Add( callback );

			_isSigningIn = true;
			SmartGlassController.getInstance().NativeLogin( SmartGlassController.LoginAction.LogIn, TFConfig.SANDBOX_ID, loginStateChanged );
		}

		/// <summary>
		/// Adds nothing to _callbacks, so when sign-out completes it notifies only callbacks still
		/// queued by earlier sign-in requests.
		/// </summary>
		public void doLogout()
		{
			_isSigningOut = true;
			SmartGlassController.getInstance().NativeLogin( SmartGlassController.LoginAction.LogOut, TFConfig.SANDBOX_ID, loginStateChanged );
		}

		private void loginStateChanged( SmartGlassController.LoginState state )
		{
			_isSigningIn = false;
			_isAutoLogin = false;
			_isSigningOut = false;

			// Any other state leaves _isSignedIn as it was.
			switch( state )
			{
				case SmartGlassController.LoginState.LoggedIn:
					_isSignedIn = true;
					break;
				case SmartGlassController.LoginState.LoggedOut:
				case SmartGlassController.LoginState.LoggedOutAndLoginCancelled:
					_isSignedIn = false;
					break;
			}

			// Copies and clears the list before invoking, so a callback that starts a new login
			// queues into the emptied list and is not called for this result.
			List<LoginStateChangedCallback> callbacks = new List<LoginStateChangedCallback>( _callbacks );
			_callbacks.Clear();
			foreach( LoginStateChangedCallback loginStateChangedCallback in callbacks )
			{
				loginStateChangedCallback( state == SmartGlassController.LoginState.LoggedOutAndLoginCancelled );
			}
		}
	}
}
