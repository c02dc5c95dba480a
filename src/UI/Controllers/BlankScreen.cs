using System;

namespace UI.Controllers {
 
	public class BlankScreen : BaseController {
  		
		public BaseController previousView
		{
			get { return _previousView; }
			set
			{
				// The setter copies the settings right away. Later changes to the previous view's
				// fields are not picked up until previousView is assigned again.
				_previousView = value;
				UpdateStuff();
			}
		}
		
		BaseController _previousView;
		
		public Action callback;
		
		void Awake()
		{
 			UpdateStuff();
		}
		
		void UpdateStuff()
		{

			if (_previousView != null)
			{
				navigationBarCaption = previousView.navigationBarCaption;
				navigationBarCaptionEnabled = previousView.navigationBarCaptionEnabled;
				navigationBarEnabled = previousView.navigationBarEnabled;
				navigationBarHasHomeButton = previousView.navigationBarHasHomeButton;
				navigationBarHasSettingsButton = previousView.navigationBarHasSettingsButton;
			}
			else
			{
				navigationBarCaption = string.Empty;
				navigationBarCaptionEnabled = false;
				navigationBarEnabled = true;
				navigationBarHasHomeButton = false;
				navigationBarHasSettingsButton = false;
			}
 		}
		
		
		public override Action GetLeftButtonDelegate()
		{
			if (_previousView != null)
			{
				return _previousView.GetLeftButtonDelegate();
			}
			else
			{
				return null;
			}
		}
		
 		public override Action GetRightButtonDelegate()
		{
			if (_previousView != null)
			{
				return _previousView.GetRightButtonDelegate();
			}
			else
			{
				return null;
			}
		}
		
		public override void OnActivating(Action onDone)
		{
			base.OnActivating(onDone);
		}
		
		public override void OnActivated()
		{
			base.OnActivated();
			// The callback waits five frames via WorkerAction rather than running at once, and a
			// null callback is skipped.
			WorkerAction.WaitForFrames(5, ()=>
			{
				if (callback != null)
				{
					callback();
				}
			});
		}
	}
}
