/*
 * Lets the signed-in user set a new password. Activation empties both fields. The click handler
 * disables the button, checks that the two entries match, and sends the new password to the game
 * server. A mismatch or a server error re-enables the button from its alert's callback, while
 * success leads from its alert back to the main screen. Init binds the parent and puts the button
 * back into a clickable state.
 */
using UnityEngine;
using TelleTor.GameServer;
using System;

namespace UI.Controllers.LoginInformation
{
    public class ChangePasswordController : BaseController
    {
        //loginInformationController is the parent.
        LoginInformationController parent;
        public UIInput input_Password;
        public UIInput input_PasswordRetry;
        public UIButton btnChangePassword;

        public void Init(LoginInformationController loginInformationController)
        {
            this.parent = loginInformationController;

            // Re-enabled here because a successful change leaves the button disabled when this
            // screen is left.
            this.btnChangePassword.collider.enabled = true;
            this.btnChangePassword.SetState(UIButtonColor.State.Normal, true);
        }

        public override void OnActivated()
        {
            base.OnActivated();

            this.input_Password.value = string.Empty;
            this.input_PasswordRetry.value = string.Empty;
        }


        public override void OnActivating(Action onDone)
        {
            base.OnActivating(onDone);

            // Both the input value and its UILabel text are cleared, so no stale characters stay
            // visible in the label.
            input_Password.value = string.Empty;

            input_Password.GetComponent<UILabel>().text = string.Empty;


            input_PasswordRetry.value = string.Empty;

            input_PasswordRetry.GetComponent<UILabel>().text = string.Empty;


        }

        public void btnChangePasswordClicked()
        {
            // The button is disabled before any checks so a second tap cannot send twice. Each
            // failure path restores it only after its alert is dismissed.
            btnChangePassword.collider.enabled = false;
            btnChangePassword.SetState(UIButtonColor.State.Disabled, true);

            // An exact, case-sensitive comparison. Two empty fields compare equal, so they pass
            // this check.
            if (!input_Password.value.Equals(input_PasswordRetry.value))
            {
                UIController.instance.ShowAlert("Error", "The passwords are not the same.", () =>
                {
                    btnChangePassword.collider.enabled = true;
                    btnChangePassword.SetState(UIButtonColor.State.Normal, true);
                });
                return;
            }

            WorkingOverlay.Show();

            GameServerAPI.DoUserChangePassword(input_Password.value, () =>
            {
                WorkingOverlay.Hide(() =>
                {
                    UIController.instance.ShowAlert("Success", "Your password has been changed.", () =>
                    {
                        UIController.instance.GotoMain(false);
                    });
                });


            }, (Error e) =>
            {
                WorkingOverlay.Hide(() =>
                {
                    UIController.instance.ShowAlert("Error", "Could not change your password: " + e.message, () =>
                    {
                        btnChangePassword.collider.enabled = true;
                        btnChangePassword.SetState(UIButtonColor.State.Normal, true);
                    });


                });
            });
        }
    }
}
