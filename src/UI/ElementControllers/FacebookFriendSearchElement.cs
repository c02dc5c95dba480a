/*
 * Forwards the search field's text to onSubmit, with true for a submit and false for each change;
 * onSubmit must be set first.
 */
using System;
using UnityEngine;

namespace UI.ElementControllers
{
	public class FacebookFriendSearchElement : MonoBehaviour
	{
		public UIInput input_SearchField;
		public Action<string, bool> onSubmit;

		public void DoSubmit()
		{
			onSubmit(input_SearchField.value, true);
		}

		public void DoChanged()
		{
			onSubmit(input_SearchField.value, false);
		}

	}
}
