/*
 * Lets the current account take a chosen username and password, or link to Facebook. Each action
 * shows the working overlay and hides it on both outcomes. Success goes back to the main screen
 * after an alert. On failure the entered values stay in place for another try, and a failed
 * Facebook link closes the overlay without any alert.
 */
using UnityEngine;
using TelleTor.GameServer;
using System;
using UI.Helpers;

namespace UI.Controllers.LoginInformation
{
    public class PersonalizeController : BaseController
    {
        public UIInput input_Username;
        public UIInput input_Password;




        LoginInformationController parent;
        /// <summary>
        /// Must run before the Facebook action, which passes parent on to the helper.
        /// </summary>
        public void Init(LoginInformationController loginInformationController)
        {
            this.parent = loginInformationController;
        }


        public void NewUser_ChangeUserNameAndPassword_Clicked()
        {
            WorkingOverlay.Show();
            GameServerAPI.DoUserChangeUsernameAndPassword(input_Username.value,
                            input_Password.value,
                    () =>
                    {
                        WorkingOverlay.Hide(() =>
                        {
                            // input_Username is read again when the callback runs, so the message
                            // shows the field's value at that moment.
                            UIController.instance.ShowAlert("Success", "Congratulations, You are now known as " + input_Username.value, () =>
                            {
                                UIController.instance.GotoMain(false);

                            });

                        });

                    }, (Error e) =>
                    {
                        WorkingOverlay.Hide(() =>
                        {
                            UIController.instance.ShowAlert("Error", "Cannot change username and password: " + e.message, () =>
                            {

                            });

                        });
                    });

        }







        public override void OnActivating(Action onDone)
        {
            base.OnActivating(onDone);

            // Both value and label text are cleared so the fields show empty each time the screen
            // opens.
            input_Username.value = string.Empty;

            input_Username.GetComponent<UILabel>().text = string.Empty;


            input_Password.value = string.Empty;

            input_Password.GetComponent<UILabel>().text = string.Empty;


        }

        public void NewUser_ConnectWithFacebook_Clicked()
        {
            WorkingOverlay.Show();
            FacebookHelper.ConnectUserWithFacebook(parent, () =>
            {
                WorkingOverlay.Hide(() =>
                {
                    UIController.instance.ShowAlert("Success", "Congratulations, you are now connected with facebook!", () =>
                    {
                        UIController.instance.GotoMain(false);

                    });

                });



            }, () =>
                {

                    // A failed Facebook link only removes the overlay and leaves the user on this
                    // screen.
                    WorkingOverlay.Hide();

                }
              );
        }
    }
}
