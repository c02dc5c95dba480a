/*
 * Runs deferred callbacks from one MonoBehaviour, in edit mode as well as play mode. A callback
 * can run after a delay in seconds, at a target frame, every frame until stopped, or as a timeout
 * guard around a challenge-list request. Static helpers create the instance on demand and queue
 * Action records. Update moves queued records into the live list, runs each one by its type, and
 * removes killed records after the loop. Records added while Update iterates go to toBeAdded, so
 * the live list is not changed during the foreach.
 */
using UnityEngine;
using System.Collections.Generic;
using TelleTor.GameServer.Models;
using TelleTor.GameServer;

[ExecuteInEditMode]
public class WorkerAction : MonoBehaviour
{
	
	/// <summary>
	/// type selects the behavior: 0 runs after a delay, 1 at a frame, 2 every frame, and 3 as a
	/// timeout timer; kill marks the record for removal.
	/// </summary>
	[System.Serializable]
	public class Action
	{
		public System.Action cb;
		
        public DefaultInputAction<List<Challenge>> intermediateCallback;
		
		public int type;
		
		public bool kill;
		// for delay 
		public float delay;
		// for frames
		public int frames;

        /// <summary>
        /// Used by the timeout helpers: 0 means waiting, 1 means the response arrived, and -1 means
        /// timed out.
        /// </summary>
        public int state;
		
		/// <summary>
		/// Runs cb at most once, then clears it and marks the record killed.
		/// </summary>
		public void Invoke()
		{
			if (!kill &&(cb != null))
			{
				cb();
				cb = null;
				kill = true;
			}
		}

        public void Die()
        {
            kill = true;
            cb = null;
            intermediateCallback = null;
        }

	}
	
	public List<Action> actions = new List<Action>();
	public List<Action> toBeAdded = new List<Action>();
	public List<Action> toBeRemoved = new List<Action>();
	
	/// <summary>
	/// True while Update iterates actions; AddAction checks it to choose between actions and
	/// toBeAdded.
	/// </summary>
	public bool processing = false;
	
	public bool killCurrentStep = false;

	static WorkerAction instance = null;

	void Awake()
	{
		instance = this;
		actions.Clear();
		toBeAdded.Clear();
		toBeRemoved.Clear();
		processing = false;
		killCurrentStep = false;
	}
	
	public void Update()
	{
		EnsureCreated();
		
		actions.AddRange(toBeAdded);
		toBeAdded.Clear();
		
		
		processing = true;
		
		float delta = Time.deltaTime;
		// In edit mode with a zero frame delta, each Update counts as 0.5 seconds so delays still
		// run down.
		if ((delta <= 0f) && !Application.isPlaying)
		{
			delta = 0.5f;
		}
		foreach (Action act in actions)
		{
			if (!act.kill)
			{
				if (act.type == 0)
				{
					
					// For example, WaitForSeconds(1) at 60 fps fires on about the 60th Update
					// after it was queued.
					act.delay = act.delay - delta;
					if (act.delay <= 0f)
					{
						act.Invoke();
						act.kill = true;
					}
				} else if (act.type == 1)
				{
					// frames holds an absolute frame number. WaitForFrames(3) called on frame 100
					// stores 103 and fires on the first Update where frameCount is at least 103.
					if ((act.frames - Time.frameCount) <= 0)
					{
						act.Invoke();
						act.kill = true;
					}
				}
				else if (act.type == 2)
				{
					// A step callback is invoked every frame until KillCurrentStep is called
					// during one of its calls.
					instance.killCurrentStep = false;
					if (act.cb != null) act.cb();
                    
					if (instance.killCurrentStep)
					{
                        Debug.Log("Killed current action");
						act.kill = true;
					}
				}
                else if (act.type == 3)
                {
                    act.delay = act.delay - delta;
                    if (act.delay <= 0f)
                    {
                        act.Invoke();
                        // A state of 1 (response received) is kept; otherwise the state becomes -1
                        // after the timer callback.
                        if (act.state != 1) act.state = -1;
                        act.kill = true;
                    }
                }
			}
			// Records killed here or earlier, for example through Die, are collected and removed
			// only after the loop ends.
			if (act.kill)
			{
				toBeRemoved.Add(act);
			}
		}
		processing = false;
		foreach (Action act in toBeRemoved)
		{
			actions.Remove(act);
		}
		toBeRemoved.Clear();
	}
	
	/// <summary>
	/// In edit mode, an existing GameObject named Worker is reused; in play mode a new one is
	/// created whenever no instance is set. The component is added only if that object lacks one.
	/// </summary>
	static void EnsureCreated()
	{
		if (instance == null)
		{
			GameObject worker = null;
			
			if (!Application.isPlaying)
			{
				worker = GameObject.Find("Worker");
				
			}

            if (worker == null)
            {
                worker = new GameObject("Worker");
            }
            
            WorkerAction wrkAct = worker.GetComponent<WorkerAction>();
            
            if (wrkAct != null)
			{
				instance = wrkAct;
				return;
			}
			instance = worker.AddComponent<WorkerAction>();
		}
	}
	
	/// <summary>
	/// Returns the queued record so callers can change its type or state.
	/// </summary>
	public static Action WaitForSeconds(float t, System.Action a)
	{
		EnsureCreated();
		return AddAction(0, t, 0, a);
	}
	
	public static void WaitForFrames(int frames, System.Action a)
	{
		EnsureCreated();
		AddAction(1, 0f, frames, a);
	}
	
	public static void Step(System.Action a)
	{
		EnsureCreated();
		AddAction(2, 0f, 0, a);
	}

    /// <summary>
    /// Returns cb unchanged.
    /// </summary>
    public static System.Action TimedOutCallback(System.Action cb)
    {
        return cb;
    }


    /// <summary>
    /// Whichever comes first wins: the returned callback or the 30-second timer. If the response
    /// arrives first, state becomes 1, realCallbackImpl runs, and the timer later does nothing. If
    /// the timer fires first, state becomes -1 and timedOutCallbackImpl receives realCallbackImpl;
    /// a late response then only logs a warning.
    /// </summary>
    public static DefaultInputAction<List<Challenge>> CreateTimedOutCallback2(System.Action<List<Challenge>> realCallbackImpl, System.Action<System.Action<List<Challenge>>> timedOutCallbackImpl)
    {
        float standardTimeOutCfg = 30;
        Action act = null;
        act = WaitForSeconds(standardTimeOutCfg, () =>
                       {
            if (act.state == 1)
            {

            } else if (act.state == 0)
            {
                UnityEngine.Debug.LogWarning("Warning request did timeout after : " + standardTimeOutCfg);
                act.state = -1;
                timedOutCallbackImpl(realCallbackImpl);   
            }
            else
            {
                UnityEngine.Debug.LogError("unknown state : " + act.state);
            }
        });
        // State and type are set right after queuing; the record is not processed before a later
        // Update, so it counts down as type 3 from the start.
        act.state = 0;
        act.type = 3;
		
        DefaultInputAction<List<Challenge>> cb = challList => 
        {
            if (act.state == -1)
            {
                UnityEngine.Debug.LogWarning("Warning request was timed out!");
            }
            else if (act.state == 0)
            {
                act.state = 1;
                realCallbackImpl(challList);  
            }
            else
            {
                UnityEngine.Debug.LogError("unknown state : " + act.state);
            }
        };
        act.intermediateCallback = cb;
        return cb;
    }

    /// <summary>
    /// Same guard as CreateTimedOutCallback2, but it returns the timer record, so callers can read
    /// its state or call Die; the response callback is kept in intermediateCallback.
    /// </summary>
    public static Action CreateTimedOutCallback2_RetAction(System.Action<List<Challenge>> realCallbackImpl, System.Action<System.Action<List<Challenge>>> timedOutCallbackImpl)
    {
        float standardTimeOutCfg = 30;
        Action act = null;
        act = WaitForSeconds(standardTimeOutCfg, () => 
                         {
            if (act.state == 1)
            {
                // we got our data!
                // so in order to make sure we dont call cb two times - we ensure the time out. 
            } else if (act.state == 0)
            {
                UnityEngine.Debug.LogWarning("Warning request did timeout after : " + standardTimeOutCfg);
                act.state = -1;
                timedOutCallbackImpl(realCallbackImpl);   
            } else
            {
                UnityEngine.Debug.LogError("unknown state : " + act.state);
            }                         
        });
        act.state = 0;
        act.type = 3;

        DefaultInputAction<List<Challenge>> cb = challList => 
        {
            if (act.state == -1)
            {
                UnityEngine.Debug.LogWarning("Warning request was timed out!");
            }
            else if (act.state == 0)
            {
                act.state = 1;
                realCallbackImpl(challList);  
            } else
            {
                UnityEngine.Debug.LogError("unknown state : " + act.state);
            }
        };
        act.intermediateCallback = cb;
		
        return act;
    }

    /// <summary>
    /// Only affects the step callback that is currently running, because Update clears the flag
    /// before each step callback.
    /// </summary>
    public static void KillCurrentStep()
    {
        instance.killCurrentStep = true;
    }

    /// <summary>
    /// Converts the relative frame count to an absolute frame number.
    /// </summary>
    static Action AddAction(int type, float t, int frames, System.Action a)
    {
        Action action = new Action();
        action.cb = a;
        action.delay = t;
        action.type = type;
        action.frames = Time.frameCount + frames;
        action.kill = false;

        if (!instance.processing)
        {
            instance.actions.Add(action);
        }
        else
        {
            instance.toBeAdded.Add(action);
        }
        return action;
    }
}
