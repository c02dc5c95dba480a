/*
 * Switches the app to another account, by username and password or through Facebook. Both paths
 * show the working overlay and hide it before any alert. On success they go to main with true,
 * where the other account screens pass false. The Facebook path first logs in to Facebook and,
 * only if that works, sends FB.AccessToken to the game server.
 */
using UnityEngine;
using TelleTor.GameServer;
using System;

namespace UI.Controllers.LoginInformation
{
    public class SigninAsAnotherUserController : BaseController
    {
        LoginInformationController parent;
        public UIButton btnSignin;
        public UIButton btnSigninWithFacebook;
        public UIInput input_username;
        public UIInput input_password;


        /// <summary>
        /// Clears both value and label text each time the screen opens; Init clears only the
        /// values.
        /// </summary>
        public override void OnActivating(Action onDone)
        {
            base.OnActivating(onDone);

            input_username.value = string.Empty;

            input_username.GetComponent<UILabel>().text = string.Empty;


            input_password.value = string.Empty;

            input_password.GetComponent<UILabel>().text = string.Empty;
        }

        public void Init(LoginInformationController loginInformationController)
        {
            this.parent = loginInformationController;

            input_username.value = string.Empty;
            input_password.value = string.Empty;

        }

        public void btnSigninClicked()
        {
            // If either field is empty, the user gets an alert and no request is sent.
            if (string.IsNullOrEmpty(input_username.value) || string.IsNullOrEmpty(input_password.value))
            {
                UIController.instance.ShowAlert(string.Empty, "Please input both username and password!", () =>
                {

                });
                return;
            }

            WorkingOverlay.Show();
            GameServerAPI.DoBasicLogin(input_username.value, input_password.value, () =>
            {
                WorkingOverlay.Hide(() =>
                {


                    // The display name is read inside the success callback, so it belongs to the
                    // account just logged in.
                    UIController.instance.ShowAlert("Success", "You are now logged in as " + GameServerAPI.myUserDisplayName, () =>
                    {
                        UIController.instance.GotoMain(true);
                    });
                });
            }, (Error e) =>
            {
                WorkingOverlay.Hide(() =>
                {
                    UIController.instance.ShowAlert(string.Empty, "Could not log in: " + e.message, () =>
                    {

                    });


                });

            });
        }


        public void btnSigninWithFacebookClicked()
        {
            WorkingOverlay.Show();

            FacebookWrapper.instance.Login(() =>
            {
                // Runs only after the Facebook login succeeds, so the token sent belongs to that
                // login.
                GameServerAPI.DoFacebookLogin(FB.AccessToken, () =>
                {
                    WorkingOverlay.Hide(() =>
                    {
                        UIController.instance.ShowAlert("Success", "You are now logged in as " + GameServerAPI.myUserDisplayName, () =>
                        {
                            UIController.instance.GotoMain(true);
                        });
                    });
                }, (Error e) =>
                {
                    WorkingOverlay.Hide(() =>
                    {
                        string msg = string.Empty;



                        // A server error containing the network-unreachable text is replaced by a
                        // Facebook connection message, and any other error is shown after the
                        // "Could not log in" prefix.
                        if (e.message.Contains("Network is unreachable"))
                        {
                            msg = "Could not establish connection with facebook";
                        }
                        else
                        {
                            msg = "Could not log in: " + e.message;
                        }


                        UIController.instance.ShowAlert(string.Empty, msg, () =>
                                                        {
                        });

                    });

                });


            }, () =>
                {

                    // Reached when the Facebook login itself fails, before any game-server call.
                    WorkingOverlay.Hide(() =>
                    {
                        UIController.instance.ShowAlert(string.Empty, "Could not log in to Facebook.", () =>
                                                        {
                        });
                    });

                }
              );

        }
    }
}
