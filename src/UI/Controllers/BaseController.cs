/*
 * Base screen component for showing and hiding a panel. The show and hide methods set a
 * no-animation flag and then call the virtual OnActivating or OnHiding, which turn the attached
 * panel on or off either at once or through a transition that passes fadeStepDelegate along. When
 * the panel call completes, OnActivated or OnHided runs before the caller's callback, so
 * subclasses can hook either stage. The navigation bar fields and the left/right delegates
 * describe the bar for this screen.
 */
using System;
using UnityEngine;

namespace UI.Controllers {
 
	public class BaseController : MonoBehaviour
	{
		public bool testMode = false;
  		public static BaseController instance;
		
		
		protected virtual void Awake()
        {
            // Each base Awake that runs overwrites this shared static, so it points at the
            // controller that woke most recently.
            instance = this;
        }
		
		bool showScreenNoAnimation = false;
		bool hideScreenNoAnimation = false;
			
		public Action<float> fadeStepDelegate;
		
		public void ShowScreen(Action onDone)
		{
			// The mode is kept in a field rather than passed along, so an override that calls
			// base.OnActivating still uses the mode chosen here.
			showScreenNoAnimation = false;
			OnActivating(onDone);
		}
						
		public void ShowScreenNow(Action onDone)
		{
			showScreenNoAnimation = true;
			OnActivating(onDone);
		}
		
		public void HideScreen2()
		{
			hideScreenNoAnimation = false;
			OnHiding(null);
		}
		
		public void HideScreen2WithDeleg(Action cb)
		{
			hideScreenNoAnimation = false;
			OnHiding(cb);
		}
		
		public void HideScreenNow(Action onDone)
		{
			hideScreenNoAnimation = true;
			OnHiding(onDone);
		}
  
		UIPanel _pnl = null;

		
		UIPanel pnl
		{
			get
			{
				// The lookup result is cached; if GetComponent finds no panel, it is looked up
				// again on the next access.
				if (_pnl == null)
				{
					_pnl = GetComponent<UIPanel>();
				}
				return _pnl;
			}
		}
		
		public bool navigationBarCaptionEnabled = false;
		
		public bool navigationBarEnabled = true;
		public bool navigationBarHasSettingsButton = true;
		public bool navigationBarHasHomeButton = true;
		
		public string navigationBarCaption = string.Empty;
		public string navigationBarCaptionAltLine1 = string.Empty;
		public string navigationBarCaptionAltLine2 = string.Empty;
		
		public virtual void OnWillBeActivated()
		{
		}
		
		public virtual void OnActivating(Action onDone)
		{
			if (showScreenNoAnimation == true)
			{
				
				// OnActivated runs before onDone, and a null onDone is skipped; the animated
				// branch below keeps the same order.
				global::Helpers.Panel.TurnOnNow(pnl, ()=>{
					
					OnActivated();
					if (onDone != null)
					{
						onDone();
					}
				});
			}
			else
			{
				global::Helpers.Panel.TurnOn(pnl, ()=>{
					OnActivated();
					if (onDone != null)
					{
						onDone();
					}
				}, fadeStepDelegate);
			}
		}
		
 		public virtual void OnActivated()
		{
		}
		
		public virtual void OnHiding(Action onDone)
		{
			if (hideScreenNoAnimation == true)
			{
				// Hiding mirrors showing: OnHided runs before onDone, and HideScreen2 passes a
				// null callback, which is skipped.
				global::Helpers.Panel.TurnOffNow(pnl, ()=>{
					OnHided();
					if (onDone != null)
					{
						onDone();
					}
				});
			}
			else
			{
 				global::Helpers.Panel.TurnOff(pnl, ()=>{
					OnHided();
					if (onDone != null)
					{
						onDone();
					}
				}, fadeStepDelegate);
			}
		}
		
		
		public virtual void OnHided()
		{}
		
		public virtual void BackToMain()
		{
			UIController.instance.GotoMain(false);
		}
		
		
		/// <summary>
		/// Null means the screen supplies no action; BlankScreen and ConnectWithFacebookScreen
		/// override these.
		/// </summary>
		public virtual Action GetLeftButtonDelegate()
		{
			return null;
		}
		
 		public virtual Action GetRightButtonDelegate()
		{
			return null;
		}
	}
}
