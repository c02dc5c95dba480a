/*
 * Holds a list of UI animations and advances them together through StepAndApply, which does
 * nothing until Activate sets active or while the list is empty. Animations are keyed by name, so
 * adding one whose name matches an existing entry replaces that entry. While StepAndApply is
 * iterating, AddAnimation and Clear only record their request in _list2add or clearWhenDone. These
 * requests are applied after the loop, so the list is never changed mid-iteration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class UIAnimationGroup : MonoBehaviour
	{
		
		private bool iter = false;
		public bool active = false;
		private bool clearWhenDone = false;

		public List<UIAnimation> _list = new List<UIAnimation>();
		public List<UIAnimation> _list2add = new List<UIAnimation>();

		public UIAnimationGroup()
		{
			
		}


		//@ Animation List Batching

		public void AddAnimation(UIAnimation a)
		{
			if (this.iter)
			{
				this._list2add.Add(a);
				return;
			}
			for (int i = this._list.Count - 1; i >= 0; i--)
			{
				UIAnimation aa = this._list[i];
				if (aa.name == a.name)
				{
					this._list.RemoveAt(i);
					break;
				}
			}
			this._list.Add(a);
		}

		public void Clear()
		{
			this.active = false;
			if (this.iter)
			{
				this.clearWhenDone = true;
				return;
			}
			this._list.Clear();
		}

		public void Activate()
		{
			this.active = true;
		}


		/// <summary>
		/// Makes the error for a re-entrant call log only once per group.
		/// </summary>
		bool once = false;
		public void StepAndApply()
		{
			if (this._list.Count == 0)
			{
				return;
			}
			if (!this.active)
			{
				return;
			}
			if (this.iter)
			{
				if (!once)
				{
					Debug.LogError("Error cannot step and apply when allready stepping and applying");
					once = true;
				}
				return;
			}

			this._list2add.Clear();

			for (int i = this._list.Count - 1; i >= 0; i--)
			{
				this.iter = true;
				UIAnimation a = this._list[i];

				a.StepAndApply();
			}
			if (this._list2add.Count > 0)
			{
				foreach (UIAnimation a in this._list2add)
				{
					// The same replacement by name as AddAnimation.
					this._list.RemoveAll(aa => aa.name == a.name);
					this._list.Add(a);
				}
				this._list2add.Clear();
			}
			if (this.clearWhenDone)
			{
				this._list.Clear();
				this.clearWhenDone = false;
			}
			this.iter = false;

		}		
	}

}
