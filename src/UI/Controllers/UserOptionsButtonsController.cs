/*
 * Handles the account option buttons by passing each action to the LoginInformationController
 * given to Init, which must be called before any click. Change password, personalize and sign in
 * as another user navigate there and then hide this screen. Logout and a successful Facebook
 * connect return to the main view, and the Facebook connect shows a working overlay that is hidden
 * on both success and failure.
 */
using TelleTor.GameServer;
using UI.Helpers;

namespace UI.Controllers
{
	public class UserOptionsButtonsController : BaseController
	{
		LoginInformationController parentController;
		public UIButton btnChangePassword;
		public UIButton btnLogoutFacebook;
		public UIButton btnPersonalize;
		public UIButton btnConnectWithFacebook;
		public UIButton btnLoginAsAnotherUser;

		public void Init(LoginInformationController parent)
		{
			parentController = parent;
		}

		public void btnChangePasswordClicked()
		{
			parentController.GotoChangePassword();
			HideScreen2();
		}

		public void btnLogoutFacebookClicked()
		{
			GameServerAPI.DoLogout();
			parentController.BackToMain();
		}

		public void btnPersonalizeClicked()
		{
			parentController.GotoPersonalize();
			HideScreen2();
		}

		public void btnConnectWithFacebookClicked()
		{
			WorkingOverlay.Show(null);			
			FacebookHelper.ConnectUserWithFacebook(
				parentController,
				() => {
					WorkingOverlay.Hide(null);
					parentController.BackToMain();
				},
				() => {
					WorkingOverlay.Hide(null);
				}
			);		
		}

		public void btnLoginAsAnotherUserClicked()
		{
			parentController.GotoSigninAsAnotherUser();
			HideScreen2();
		}
	}
}
