/*
 * Keyframe tweening for Unity objects: a UIAnimation component stores keys placed on a normalized
 * 0..1 timeline and, on each step, turns elapsed time into an eased 0..1 value. It then finds the
 * two keys around that value and lets the earlier key interpolate toward the later one, onto a
 * GameObject or a value delegate. An animation is defined in a fixed order: a format method such
 * as Alpha or Position clears state and sets a format code, matching InsertKey_ calls add keys,
 * and EndDefine marks it ready. PlayFromStart or Play then arms timing and callbacks, and a
 * UIAnimationControl on the same GameObject calls StepAndApply from Update for every armed,
 * unfinished animation. UIAnimationControl also starts animations by name after stopping their
 * siblings, and its static BasicAnimation runs throwaway value tweens on one shared host object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    // a game scale animation thingy
    public class UIAnimation : MonoBehaviour
    {
        // the format type
        int format = -1;
        /// <summary>
        /// Transform keys added by InsertKey_Transform and InsertKey_TransformAlpha. Once this list
        /// holds two or more keys, GetKey and GetKeyCount read from it instead of keys, so the
        /// typed list is then ignored.
        /// </summary>
        public List<UIAnimationKey_Transform> definedKeys = new List<UIAnimationKey_Transform>();
        /// <summary>
        /// Typed keys added by the InsertKey_ methods. Each one must match the current format, the
        /// first is forced to t = 0, and later times must strictly increase.
        /// </summary>
        public List<UIAnimationKey> keys = new List<UIAnimationKey>();
        /// <summary>
        /// Length in seconds of the 0..1 timeline after the delay. Elapsed time is multiplied by 1
        /// / duration, so 0.5 s elapsed with a duration of 2 gives 0.25.
        /// </summary>
        public float duration = 1.0f;
        // the ease thats going to be used
        public EaseType ease = EaseType.EaseInOutQuad;

        /// <summary>
        /// When assigned and holding at least one curve key, Eval uses this curve instead of ease.
        /// Its output is clamped to 0..1 afterwards by the callers.
        /// </summary>
        public AnimationCurve custumEase;
        /// <summary>
        /// UIAnimationControl.Update steps this animation only while animate is true and done is
        /// false.
        /// </summary>
        public bool animate = false;
        /// <summary>
        /// Set once the last run ends or EnsureStopped is called. StepAndApply returns immediately
        /// while it is true, until a Play or Clear resets it.
        /// </summary>
        public bool done = false;

        /// <summary>
        /// Backing flag for isDefined. The getter latches it to true once definedKeys holds two
        /// keys.
        /// </summary>
        private bool _isDefined = false;

        // override target
        public GameObject target;

        /// <summary>
        /// Receives interpolated values when no target GameObject is set. The apply branches check
        /// target first, so a non-null target wins over this delegate.
        /// </summary>
        public System.Action<float, float> targetDelegate;
        /// <summary>
        /// When true, no key is applied, but timing, repeats and callbacks still run.
        /// </summary>
        public bool noTarget = false;

        /// <summary>
        /// Time.time stamp taken when play starts or a repeat restarts. Elapsed time, including the
        /// delay, is measured from here.
        /// </summary>
        public float beginTime = 0f;

        /// <summary>
        /// Done callback. It is cleared before it is invoked, so it runs at most once per play.
        /// </summary>
        private Action cb;
        /// <summary>
        /// Begin callback, fired on the first step after the delay has passed and then cleared.
        /// </summary>
        private Action cbOnBegin;
        /// <summary>
        /// Seconds to wait after beginTime before the timeline starts. A repeat sets it to 0, so
        /// later runs start at once.
        /// </summary>
        public float delay = 0;
        /// <summary>
        /// Number of extra runs after the first one. It is decremented each time a run reaches t =
        /// 1.
        /// </summary>
        public int repeat = 0;
        /// <summary>
        /// Advanced only by SetTimeInEditMode, zeroed by Awake, Clear and PrepareToPlay, and
        /// returned by GetTime.
        /// </summary>
        public float absTime = 0.0f;
        /// <summary>
        /// Eased, clamped time of the last edit-mode scrub. It is 0 while the scrub position is
        /// still inside the delay.
        /// </summary>
        public float absTimeNormalized = 0.0f;
        /// <summary>
        /// When true, every LerpAndApply call is skipped while time still advances.
        /// </summary>
        public bool ignoreApply = false;
        /// <summary>
        /// This field hides the inherited Object.name, so UIAnimationControl matches animations
        /// against this string, not against the GameObject's name.
        /// </summary>
        public string name = string.Empty;

        [HideInInspector]
        public string _Title = "Animation";

        [HideInInspector]
        public string _ForceToStringInEditor = "Anim";

        /// <summary>
        /// Time of the last accepted typed key, or -1 when none has been added yet. It is used to
        /// reject keys whose times do not increase.
        /// </summary>
        private float lastTimeKeywasAdded = -1;

        /// <summary>
        /// The getter checks only definedKeys, so animations built from typed keys become defined
        /// only through EndDefine. The setter lets Clear and EndDefine reset the flag.
        /// </summary>
        private bool isDefined
        {
            get
            {
                if (!_isDefined)
                {
                    // Latches on the first read that finds two Transform keys, for example ones
                    // serialized in the inspector.
                    if (definedKeys != null && definedKeys.Count >= 2)
                    {
                        _isDefined = true;
                    }
                }
                return _isDefined;
            }
            set
            {
                _isDefined = value;
            }
        }

        /// <summary>
        /// Zeroes the scrub time and marks the animation defined when the serialized definedKeys
        /// already hold at least two keys.
        /// </summary>
        void Awake()
        {
            this.absTime = 0.0f;
            // if uninitialized (so the user wants to clear in awake to save memory)
            // set initialized
            if (!isDefined)
            {
                if (definedKeys != null) // good to know. uninitialized is NUll
                {
                    if (definedKeys.Count >= 2) // min 2
                    {
                        isDefined = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears with no start delay.
        /// </summary>
        public void Clear()
        {
            Clear(0);
        }

        // clear this animation ( meaning forget keys etc.. ).
        public void Clear(float delay)
        {
            // Resets timing, flags and both key lists. Pending callbacks are dropped without being
            // invoked, unlike in EnsureStopped. Format, duration, ease and target are left
            // untouched, and the format methods set format right after this call.
            done = false;
            animate = false;
            cbOnBegin = null;
            // Stamping the time here means an animation that EndDefine arms without a Play call
            // measures its delay from this point.
            beginTime = Time.time;
            isDefined = false;
            // be destructive
            keys.Clear();
            definedKeys.Clear();
            repeat = 0;
            absTime = 0.0f;
            cb = null;
            lastTimeKeywasAdded = -1;
            // Each format method passes its delay through here.
            this.delay = delay;
        }

        /// <summary>
        /// Fires any pending begin callback and then any pending done callback, each once, and
        /// marks the animation finished. UIAnimationControl.Play calls this on every sibling before
        /// starting one.
        /// </summary>
        public void EnsureStopped()
        {
            if (cbOnBegin != null)
            {
                // The begin callback is fired before the done callback, so a listener that never
                // saw the start still receives it before the end.
                cbOnBegin();
                cbOnBegin = null;
            }

            done = true;
            animate = false;
            if (cb != null)
            {
                cb();
                cb = null;
            }
        }

        // prepare the animation to play ( use with PlayFromStart )
        public void PrepareToPlay()
        {
            // Puts the target into its first-key state without starting: timing and callbacks are
            // reset, animate stays false, and ApplyGame(0) applies the key at t = 0.
            if (!isDefined)
            {
                Debug.LogError("Animation is Undefined: Cannot play an animation (" + this.name + ") on Object with name (" + this.gameObject.name + ").");
                return;
            }

            done = false;
            animate = false;
            cbOnBegin = null;
            beginTime = Time.time;
            repeat = 0;
            cb = null;

            absTime = 0.0f;
            absTimeNormalized = 0.0f;
            // With keys at 0 and 1, GetValues picks indices 0 and 1 and atcut is 0, so the first
            // key's values are applied unchanged.
            ApplyGame(0.0f);
        }

        /// <summary>
        /// Same arming as PlayFromStart, but it also replaces target. A non-null target makes the
        /// steps apply to it rather than to targetDelegate.
        /// </summary>
        public void PlayFromStartWithNewTarget(GameObject newTarget, Action cbBegin, Action cbDone)
        {
            if (!isDefined)
            {
                Debug.LogError("Animation is Undefined: Cannot play an animation (" + this.name + ") on Object with name (" + this.gameObject.name + ").");

                // Even when the animation is undefined, both callbacks are handed to
                // WorkerAction.WaitForFrames (begin with 1, done with 5) instead of being dropped.
                WorkerAction.WaitForFrames(1, cbBegin);
                WorkerAction.WaitForFrames(5, cbDone);
                return;
            }

            target = newTarget;
            done = false;

            animate = true;
            cbOnBegin = cbBegin;
            // Starts the clock; StepAndApply subtracts this value from Time.time.
            beginTime = Time.time;
            repeat = 0;
            cb = cbDone;
        }

        /// <summary>
        /// Plays from the start with no begin callback.
        /// </summary>
        public void Play(Action cbDone)
        {
            PlayFromStart(null, cbDone);
        }


        public void PlayFromStart(Action cbBegin, Action cbDone)
        {
            // Arms the animation only. Nothing is applied until the next StepAndApply call,
            // normally from UIAnimationControl.Update. An earlier done callback is replaced
            // without being invoked.
            if (!isDefined)
            {
                Debug.LogError("Animation is Undefined: Cannot play an animation (" + this.name + ") on Object with name (" + this.gameObject.name + ").");

                WorkerAction.WaitForFrames(1, cbBegin);
                WorkerAction.WaitForFrames(5, cbDone);

                return;
            }
            done = false;

            animate = true;
            cbOnBegin = cbBegin;
            beginTime = Time.time;
            repeat = 0;
            cb = cbDone;
        }

        /// <summary>
        /// Format methods clear the animation and set the code that the matching InsertKey_ method
        /// checks; here 0 pairs with InsertKey_Position.
        /// </summary>
        public void Position(float delay)
        {
            Clear(delay);
            format = 0;
        }

        /// <summary>
        /// Format 1 with no delay, for InsertKey_PositionAndAlpha.
        /// </summary>
        public void PositionAndAlpha()
        {
            PositionAndAlpha(0.0f);
        }

        /// <summary>
        /// Format 1, checked by InsertKey_PositionAndAlpha.
        /// </summary>
        public void PositionAndAlpha(float delay)
        {
            Clear(delay);
            format = 1;
        }

        /// <summary>
        /// Format 2 with no delay.
        /// </summary>
        public void Rotation()
        {
            Rotation(0.0f);
        }


        /// <summary>
        /// Format 2 is the code that InsertKey_RotationZ checks.
        /// </summary>
        public void Rotation(float delay)
        {
            Clear(delay);
            format = 2;
        }

        /// <summary>
        /// Passes the current delay field to Clear, so any delay already set is kept. Format 2222
        /// pairs with InsertKey_RotationX.
        /// </summary>
        public void RotationX()
        {
            Clear(delay);
            format = 2222;
        }

        /// <summary>
        /// Same format 2 as Rotation, but keeps the current delay field.
        /// </summary>
        public void RotationZ()
        {
            Clear(delay);
            format = 2;
        }

        /// <summary>
        /// Keeps the current delay field. Format 222 pairs with InsertKey_RotationY.
        /// </summary>
        public void RotationY()
        {
            Clear(delay);
            format = 222;
        }

        /// <summary>
        /// Format 22, for InsertKey_RotationScale, with delay d.
        /// </summary>
        public void RotationScale(float d)
        {
            Clear(d);
            format = 22;
        }

        /// <summary>
        /// Format 24, for InsertKey_RotationScaleAlpha, with no delay.
        /// </summary>
        public void RotationScaleAlpha()
        {
            Clear(0);
            format = 24;
        }

        /// <summary>
        /// Format 35, for InsertKey_ScaleAlpha, with no delay.
        /// </summary>
        public void ScaleAlpha()
        {
            Clear(0);
            format = 35;
        }

        /// <summary>
        /// Format 3, for InsertKey_Alpha.
        /// </summary>
        public void Alpha(float delay)
        {
            Clear(delay);
            format = 3;
        }

        /// <summary>
        /// Format 4, for InsertKey_Scale.
        /// </summary>
        public void Scale(float delay)
        {
            Clear(delay);
            format = 4;
        }

        /// <summary>
        /// Builds a timer with no visible effect: two empty keys span t seconds and cb fires at the
        /// end. Passing -666 only clears the animation and sets the format.
        /// </summary>
        public void Nothing(float t, Action cb)
        {
            Clear(0);
            format = 12;

            // if denoted undefined, only clear work
            if (t != -666f)
            {
                // Two keys at 0 and 1 give GetValues a span, and EndDefine needs at least two
                // keys.
                InsertKey_Nothing(0.0f);
                InsertKey_Nothing(1.0f);
                duration = t;

                // cb is stored directly. A later PlayFromStart would replace it with its own done
                // callback.
                this.cb = cb;
                // EndDefine sets animate, and Clear already stamped beginTime, so
                // UIAnimationControl.Update starts stepping this timer without any Play call; cb
                // runs about t seconds later.
                EndDefine();
            }
        }

        // end defining this animation ( meaning mark it ready )
        public void EndDefine()
        {
            // animate is set even if the key check fails, but StepAndApply then returns early
            // because isDefined is false.
            animate = true;
            // At least one list must hold two keys; for example, a single InsertKey_Alpha call
            // leaves keys.Count at 1 and fails here.
            if (keys.Count < 2 && definedKeys.Count < 2)
            {
                // not enough keys
                isDefined = false;
                Debug.LogError("2 Keys needed per minimum : " + keys.Count);
                return;
            }
            // This is the only place where an animation built from typed keys becomes defined.
            isDefined = true;
        }

        // set a certain time for this animation but only if the game is in edit mode
        public void SetTimeInEditMode(float val)
        {
            // Scrubbing is for the editor only; in play mode the time comes from StepAndApply
            // instead.
            if (Application.isPlaying) return;

            // The math below matches StepAndApply, but it starts from val instead of Time.time and
            // fires no callbacks and no repeats.
            absTime = val;

            float timeNow = absTime;

            // While val is still inside the delay nothing is applied, and the normalized value
            // reads 0.
            if (timeNow < delay)
            {
                absTimeNormalized = 0f;
                return;
            }

            timeNow -= delay;

            // Example: val 1.5, delay 0.5 and duration 2 give (1.5 - 0.5) * 0.5 = 0.5.
            float t_normalized = timeNow * (1 / duration);
            if (t_normalized >= 1.0f)
            {
                t_normalized = 1.0f;
            }

            t_normalized = Mathf.Clamp01(t_normalized);

            // find out what to apply it on our type
            float t = Eval(t_normalized);
            // The eased value is clamped because GetValues expects 0..1, and a custom curve can
            // return values outside that range.
            if (t < 0) t = 0;
            if (t > 1) t = 1;

            // Holds the eased value, not the linear fraction.
            absTimeNormalized = t;

            int beginidx = 0;
            int endidx = 0;

            GetValues(t, ref beginidx, ref endidx);

            UIAnimationKey bb = GetKey(beginidx);
            UIAnimationKey ee = GetKey(endidx);

            // the delta time between these two elements
            float diff = ee.GetTime() - bb.GetTime();
            // When the begin and end key are the same (the last key), diff is 0. The floor avoids
            // dividing by zero, and atcut then becomes 0. Example: keys at 0, 0.5 and 1 with t =
            // 0.75 give bb 0.5, ee 1 and atcut 0.5.
            if (diff <= 0) diff = 0.000001f;

            // what is the time point for our cut? this gives us a percentage
            float atcut = (t - bb.t) / diff;
            if (!ignoreApply)
            {
                // Edit-mode scrubbing always applies to a GameObject, the target or this one, and
                // never to targetDelegate.
                bb.LerpAndApply(GetTarget(), ee, atcut);
            }
        }

        // an easing function encapsulator, you can replace this function with your own desire
        private float Eval(float t)
        {
            // A curve with keys replaces the enum ease completely.
            if (custumEase != null && custumEase.keys.Length >= 1)
            {
                return custumEase.Evaluate(t);
            }
            else
            {
                // Otherwise the ease enum is evaluated through Eases.GetEase.
                return Eases.GetEase(t, ease);
            }
        }

        /// <summary>
        /// Uses the same list choice as GetKey, so indices from GetValues stay valid in the list
        /// that is read.
        /// </summary>
        private int GetKeyCount()
        {
            if (definedKeys != null && definedKeys.Count >= 2)
            {
                return definedKeys.Count;
            }
            return keys.Count;
        }

        /// <summary>
        /// Transform keys take priority once there are at least two of them; otherwise the typed
        /// keys are used.
        /// </summary>
        private UIAnimationKey GetKey(int idx)
        {
            if (definedKeys != null && definedKeys.Count >= 2) return definedKeys[idx];
            else
                return keys[idx];
        }

        /// <summary>
        /// Falls back to this component's own GameObject and stores it in target. After the first
        /// fallback, target is non-null, so later steps take the target branch even if
        /// targetDelegate is set afterwards.
        /// </summary>
        private GameObject GetTarget()
        {
            if (target == null)
            {
                // a component can be added to this parent if it doesnt have one
                target = this.gameObject;
            }
            return target;
        }

        /// <summary>
        /// Applies the keys once at timeline position t, with no easing and no callbacks, choosing
        /// the receiver in the order target, targetDelegate, own GameObject.
        /// </summary>
        private void ApplyGame(float t)
        {
            int beginidx = 0;
            int endidx = 0;

            GetValues(t, ref beginidx, ref endidx);

            UIAnimationKey bb = GetKey(beginidx);
            UIAnimationKey ee = GetKey(endidx);

            // the delta time between these two elements
            float diff = ee.GetTime() - bb.GetTime();
            if (diff <= 0) diff = 0.000001f;
            // what is the time point for our cut? this gives us a percentage
            float atcut = (t - bb.t) / diff;

            // The key lookup runs before this check, so an empty key set still throws in GetValues
            // even when noTarget is set.
            if (noTarget) return;

            if (target != null)
            {
                if (!ignoreApply)
                {
                    bb.LerpAndApply(GetTarget(), ee, atcut);
                }
            }
            else if (targetDelegate != null)
            {
                if (!ignoreApply)
                {
                    bb.LerpAndApply(targetDelegate, ee, atcut);
                }
            }
            else
            {
                if (!ignoreApply)
                {
                    bb.LerpAndApply(GetTarget(), ee, atcut);
                }
            }
        }

        /// <summary>
        /// Returns the edit-mode scrub time, not the time elapsed while playing.
        /// </summary>
        public float GetTime()
        {
            return absTime;
        }
        /// <summary>
        /// Total length of one run including the start delay, for example 0.5 + 2 = 2.5 s. Repeats
        /// are not included.
        /// </summary>
        public float GetDuration()
        {
            return delay + duration;
        }

        // update this animation from the starting point. returns false while
        // the animation is still in progress
        public bool StepAndApply()
        {
            // A return of true also covers an undefined or finished animation and the delay
            // period, so true does not by itself mean the run just ended.
            if (!isDefined)
            {
                return true;
            }

            if (done)
            {
                return true;
            }

            // Seconds since play or the last repeat restart, delay included.
            float timeNow = Time.time - beginTime;

            // Inside the delay nothing is applied and the begin callback does not fire yet.
            if (timeNow < delay)
            {
                return true;
            }

            if (cbOnBegin != null)
            {
                // The callback is copied and the field cleared before the call, so it fires once,
                // and a callback that arms a new play keeps its own new begin callback.
                Action cbTmp = cbOnBegin;

                cbOnBegin = null;

                cbTmp();
            }

            timeNow -= delay;

            // Example: 0.5 s past the delay with a duration of 2 gives 0.25. Values past the end
            // are held at 1.
            float t_normalized = timeNow * (1 / duration);
            if (t_normalized >= 1.0f)
            {
                t_normalized = 1.0f;
            }

            t_normalized = Mathf.Clamp01(t_normalized);

            // find out what to apply it on our type
            float t = Eval(t_normalized);
            if (t < 0) t = 0;
            if (t > 1) t = 1;

            int beginidx = 0;
            int endidx = 0;

            // Finds the pair of keys whose times bracket the eased t.
            GetValues(t, ref beginidx, ref endidx);

            UIAnimationKey bb = GetKey(beginidx);
            UIAnimationKey ee = GetKey(endidx);

            // the delta time between these two elements
            float diff = ee.GetTime() - bb.GetTime();
            if (diff <= 0) diff = 0.000001f;
            // what is the time point for our cut? this gives us a percentage
            float atcut = (t - bb.t) / diff;


            // Receiver order: an explicit target, then targetDelegate, then this GameObject
            // through GetTarget.
            if (!noTarget)
            {
                if (target != null)
                {
                    if (!ignoreApply)
                    {
                        bb.LerpAndApply(GetTarget(), ee, atcut);
                    }
                }
                else if (targetDelegate != null)
                {
                    if (!ignoreApply)
                    {
                        bb.LerpAndApply(targetDelegate, ee, atcut);
                    }
                }
                else
                {
                    if (!ignoreApply)
                    {
                        bb.LerpAndApply(GetTarget(), ee, atcut);
                    }
                }
            }

            if (!noTarget)
            {
                if (target != null)
                {
                    if (!ignoreApply)
                    {
                        bb.LerpAndApply(GetTarget(), ee, atcut);
                    }
                }
                else
                {
                    if (!ignoreApply)
                    {
                        bb.LerpAndApply(targetDelegate, ee, atcut);
                    }
                }
            }

            // The end is detected on the eased value, which is clamped to 1 once the time fraction
            // reaches 1.
            if (t >= 1.0f)
            {
                // Each repeat restarts the clock with no delay. The begin callback has already
                // been cleared, so it does not fire again. For example, repeat 2 gives three runs
                // in total.
                if (repeat > 0)
                {
                    delay = 0;
                    beginTime = Time.time;
                    repeat -= 1;
                    t = 0.0f;
                }
                else
                {
                    // Flags are set before the done callback runs, and the callback is cleared
                    // first, so a callback that starts a new play is not undone here.
                    animate = false;
                    done = true;
                    Action cbTmp = cb;
                    cb = null; // delete since callbacks are in the form of one time delegates
                    if (cbTmp != null)
                        cbTmp();
                }

                // true on the frame a run ends, including frames where a repeat restarts.
                return true;
            }

            // false means the timeline is still between 0 and 1.
            return false;
        }

        public bool StepAndApplyWithDelegateAsTarget(Action<float> deleg)
        {
            // Uses the same timing, callbacks and repeat handling as StepAndApply, but passes one
            // float to deleg instead of applying to a GameObject or to targetDelegate.
            if (!isDefined)
            {
                return true;
            }

            if (done)
            {
                return true;
            }

            float timeNow = Time.time - beginTime;

            if (timeNow < delay)
            {
                return true;
            }

            if (cbOnBegin != null)
            {
                Action cbTmp = cbOnBegin;

                cbOnBegin = null;

                cbTmp();
            }

            timeNow -= delay;

            float t_normalized = timeNow * (1 / duration);
            if (t_normalized >= 1.0f)
            {
                t_normalized = 1.0f;
            }
            t_normalized = Mathf.Clamp01(t_normalized);
            // find out what to apply it on our type
            float t = Eval(t_normalized);

            if (t < 0) t = 0;
            if (t > 1) t = 1;

            int beginidx = 0;
            int endidx = 0;

            GetValues(t, ref beginidx, ref endidx);

            UIAnimationKey bb = GetKey(beginidx);
            UIAnimationKey ee = GetKey(endidx);

            // the delta time between these two elements
            float diff = ee.GetTime() - bb.GetTime();
            if (diff <= 0) diff = 0.000001f;
            // what is the time point for our cut? this gives us a percentage
            float atcut = (t - bb.t) / diff;

            // Only Alpha keys are handled, as added by the Alpha format and InsertKey_Alpha.
            if (bb is UIAnimationKey_Alpha)
            {
                // Linear blend of the two keys' val0, with the end key's ease applied on top of
                // the animation-wide ease. For example, val0 values 0 and 1 with a linear ease and
                // atcut 0.5 give 0.5.
                float val = Mathf.Lerp((bb as UIAnimationKey_Alpha).val0, (ee as UIAnimationKey_Alpha).val0, Eases.GetEase(atcut, ee.ease));

                deleg(val);
            }
            else
            {
                // For any other key type, deleg is not called, but timing and the done callback
                // still proceed.
                Debug.LogError("Error unsupported type of keyframe");
            }

            if (t >= 1.0f)
            {
                if (repeat > 0)
                {
                    delay = 0;
                    beginTime = Time.time;
                    repeat -= 1;
                    t = 0.0f;
                }
                else
                {
                    animate = false;
                    done = true;
                    Action cbTmp = cb;
                    cb = null; // delete since callbacks are in the form of one time delegates
                    if (cbTmp != null)
                        cbTmp();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// gets the two interpolated key-frames we are inbetween, by simply scanning the Keys list
        /// and checking which 'T' is the first to be bigger
        /// </summary>
        /// <param name="t"></param>
        /// <param name="beginidx"></param>
        /// <param name="endidx"></param>
        private void GetValues(float t, ref int beginidx, ref int endidx)
        {
            // Out-of-range t is only logged; the search below still runs.
            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            int keyCount = GetKeyCount();

            if (keyCount == 0)
            {
                // An empty key set throws here, before any index is read.
                throw new Exception("Has no keys (" + keyCount + ")");
            }

            if (keyCount == 1)
            {
                // With a single key both indices are 0, and the loop's last-index branch also
                // gives 0 and 0.
                beginidx = 0;
                endidx = 0;
            }

            // Picks the first i where key i's time is at or below t and key i+1's time is above
            // it. Example: keys at 0, 0.5 and 1 with t = 0.3 give 0 and 1. If no pair matches, as
            // with t = 1, both indices become the last key.
            for (int i = 0; i < keyCount; i++)
            {
                if (i < keyCount - 1)
                {
                    if (t >= GetKey(i).t && t < GetKey(i + 1).t)
                    {
                        beginidx = i;
                        endidx = i + 1;
                        break;
                    }
                }
                else
                {
                    beginidx = (keyCount - 1);
                    endidx = (keyCount - 1);
                    break;
                }
            }
        }

        // add a key to the animation
        public void InsertKey_Nothing(float t)
        {
            // Accepted only after Nothing has set format 12.
            if (this.format != 12)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            // Out-of-range times are only logged; the key is still added.
            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                // The first key is moved to t = 0 with an error log, so the timeline has a key at
                // its start.
                if (t != 0f)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0f;
                }
            }


            // Times must strictly increase. For example, after keys at 0 and 0.5, another key at
            // 0.5 is rejected and nothing is added.
            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this ) : " + lastTimeKeywasAdded);
                    return;
                }
            }

            UIAnimationKey_Nothing a = new UIAnimationKey_Nothing();
            a.t = t;
            keys.Add(a);


            // Records the accepted time for the next ordering check.
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_Transform(float t, Transform tf, EaseType ease)
        {
            // No format, range or ordering checks are made here. Typed keys are discarded on every
            // call, and definedKeys takes over once it holds two keys.
            keys.Clear();
            UIAnimationKey_Transform a = new UIAnimationKey_Transform();
            // The key keeps a reference to tf and does not copy its values.
            a.tf = tf;
            a.t = t;
            a.ease = ease;
            definedKeys.Add(a);
        }

        public void InsertKey_TransformAlpha(float t, UIAnimationKey_Transform kf, EaseType ease)
        {
            // The caller's key object itself is stored, and its t and ease are overwritten, so
            // reusing one instance for two keys would make both entries share the last time.
            keys.Clear();
            kf.t = t;
            kf.ease = ease;
            definedKeys.Add(kf);
        }

        // add a key to the animation
        public void InsertKey_Position(float t, Vector2 pos, EaseType ease)
        {
            // Accepted only after Position has set format 0.
            if (this.format != 0)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // Position keys store a Vector2 in val.
            UIAnimationKey_Position a = new UIAnimationKey_Position();
            a.val = pos;
            a.t = t;
            a.ease = ease;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_PositionAndAlpha(float t, Vector2 pos, float alpha, EaseType ease)
        {
            // Accepted only after PositionAndAlpha has set format 1.
            if (this.format != 1)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // val0 holds the position and val1 the alpha.
            UIAnimationKey_PositionAndAlpha a = new UIAnimationKey_PositionAndAlpha();
            a.val0 = pos;
            a.val1 = alpha;
            a.t = t;
            a.ease = ease;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_RotationX(float t, float radians, EaseType ease)
        {
            // Accepted only after RotationX has set format 2222.
            if (this.format != 2222)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            UIAnimationKey_Rotation a = new UIAnimationKey_Rotation();
            a.val0 = radians;
            a.t = t;
            a.ease = ease;
            // RotationX keys use axis 1, RotationY keys axis 2 and RotationZ keys axis 3.
            a.axis = 1;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_RotationZ(float t, float radians, EaseType ease)
        {
            // Format 2 is set by both Rotation and RotationZ.
            if (this.format != 2)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            UIAnimationKey_Rotation a = new UIAnimationKey_Rotation();
            a.val0 = radians;
            a.t = t;
            a.ease = ease;
            a.axis = 3;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_RotationY(float t, float radians, EaseType ease)
        {
            // Accepted only after RotationY has set format 222.
            if (this.format != 222)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }

            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            UIAnimationKey_Rotation a = new UIAnimationKey_Rotation();
            a.val0 = radians;
            a.t = t;
            a.ease = ease;
            a.axis = 2;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_RotationScale(float t, float radians, float s, EaseType ease)
        {
            // Accepted only after RotationScale has set format 22.
            if (this.format != 22)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // val0 holds the angle in radians and val1 the scale.
            UIAnimationKey_RotationScale a = new UIAnimationKey_RotationScale();
            a.val0 = radians;
            a.val1 = s;
            a.t = t;
            a.ease = ease;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_RotationScaleAlpha(float t, float radians, float s, float a, EaseType ease)
        {
            // Accepted only after RotationScaleAlpha has set format 24.
            if (this.format != 24)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // val0 holds the radians, val1 the scale and val2 the alpha.
            UIAnimationKey_RotationScaleAlpha aa = new UIAnimationKey_RotationScaleAlpha();
            aa.val0 = radians;
            aa.val1 = s;
            aa.val2 = a;
            aa.t = t;
            aa.ease = ease;
            keys.Add(aa);
            lastTimeKeywasAdded = t;
        }


        public void InsertKey_Alpha(float t, float alpha, EaseType ease)
        {
            // Accepted only after Alpha has set format 3.
            if (this.format != 3)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // val0 is the value that StepAndApplyWithDelegateAsTarget interpolates and passes to
            // its delegate.
            UIAnimationKey_Alpha a = new UIAnimationKey_Alpha();
            a.val0 = alpha;
            a.t = t;
            a.ease = ease;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_Scale(float t, float scale, EaseType ease)
        {
            // Accepted only after Scale has set format 4.
            if (this.format != 4)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            UIAnimationKey_Scale a = new UIAnimationKey_Scale();
            a.val0 = scale;
            a.t = t;
            a.ease = ease;
            keys.Add(a);
            lastTimeKeywasAdded = t;
        }

        public void InsertKey_ScaleAlpha(float t, float scale, float a, EaseType ease)
        {
            // Accepted only after ScaleAlpha has set format 35.
            if (this.format != 35)
            {
                Debug.LogError("invalid key format : " + this.format);
                return;
            }

            if (t < 0)
            {
                Debug.LogError("Error T is less than ZERO");
            }
            else if (t > 1)
            {
                Debug.LogError("Error T is greater than ZERO");
            }


            // enforce that the first key has to start at zero or it will create bugs.
            if (keys.Count == 0)
            {
                if (t != 0)
                {
                    Debug.LogError("Keyframe: Error time(t) is expected to be zero for the first added key");
                    t = 0;
                }
            }

            if (keys.Count == 0)
            {
                lastTimeKeywasAdded = t;
            }
            else
            {
                // make sure this keys time is increasing
                if (t <= lastTimeKeywasAdded)
                {
                    Debug.LogError("Keyframe: Fatal Error - Key was added with less or the same time as last time ( fix this )");
                    return;
                }
            }

            // val0 holds the scale and val1 the alpha.
            UIAnimationKey_ScaleAlpha aa = new UIAnimationKey_ScaleAlpha();
            aa.val0 = scale;
            aa.val1 = a;
            aa.t = t;
            aa.ease = ease;
            keys.Add(aa);
            lastTimeKeywasAdded = t;
        }
    }


    // controller for ui animations
    public class UIAnimationControl : MonoBehaviour
    {
        /// <summary>
        /// Cached UIAnimation components on this GameObject. Setting it to null makes the
        /// animations property fetch them again on next access.
        /// </summary>
        public UIAnimation[] _animations = null;
        /// <summary>
        /// Shared host for BasicAnimation, created on first use.
        /// </summary>
        static UIAnimationControl staticAnimationControl = null;
        static List<UIAnimation> staticAnimations = new List<UIAnimation>();

        void Awake()
        {
            // Clearing the cache makes the first access after Awake fetch the components.
            _animations = null;
            // dont try to get the animations here since the initializing function order is mixed
            // we dont know if someone will attempt to play an animation on this object
            // before or after awake .. messy
        }

        void Start()
        {
            // try to get the animations here
            this._animations = base.gameObject.GetComponents<UIAnimation>();
            // Falls back to an empty array so the loops below never iterate a null array.
            if (this._animations == null)
            {
                _animations = new UIAnimation[0];
            }
        }

        // gets internal animations array, but checks if its not already got called in awake
        private UIAnimation[] animations
        {
            get
            {
                // Lazy fetch for code that runs before Start or after the cache has been cleared.
                if (_animations == null)
                {
                    _animations = base.gameObject.GetComponents<UIAnimation>();
                    if (_animations == null)
                    {
                        _animations = new UIAnimation[0];
                    }
                }
                return _animations;
            }
        }

        public void PrepareToPlay(string aname)
        {
            // Components are fetched again on every call, so animations added since the last fetch
            // are found.
            this._animations = base.gameObject.GetComponents<UIAnimation>();
            if (this._animations == null)
            {
                _animations = new UIAnimation[0];
            }
            if (animations != null)
            {
                bool found = false;
                // Only the first animation whose name field matches is prepared; others with the
                // same name are left as they are.
                foreach (UIAnimation ui in animations)
                {
                    if (ui.name == aname)
                    {
                        ui.PrepareToPlay();
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    Debug.LogError("Error animation : " + aname + " not found ( " + this.gameObject.name + " ) ");
                }
            }
        }

        public void Play(string aname)
        {
            // The component list is fetched again on every call, for the same reason as in
            // PrepareToPlay.
            this._animations = base.gameObject.GetComponents<UIAnimation>();
            if (this._animations == null)
            {
                _animations = new UIAnimation[0];
            }
            if (animations != null)
            {

                // Every sibling is stopped first, including the one about to play, so its pending
                // callbacks fire before it restarts.
                foreach (UIAnimation ui in animations)
                {
                    ui.EnsureStopped();
                }
                bool found = false;
                foreach (UIAnimation ui in animations)
                {
                    // Starts only the first match; it then runs from the next Update call.
                    if (ui.name == aname)
                    {
                        ui.PlayFromStart(null, null);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    Debug.LogError("Error animation : " + aname + " not found");
                }
            }
        }


        public void Play(string aname, Action onDone)
        {
            // Same as Play(string), but onDone becomes the done callback of the started animation.
            this._animations = base.gameObject.GetComponents<UIAnimation>();
            if (this._animations == null)
            {
                _animations = new UIAnimation[0];
            }
            if (animations != null)
            {
                foreach (UIAnimation ui in animations)
                {
                    ui.EnsureStopped();
                }
                bool found = false;
                foreach (UIAnimation ui in animations)
                {
                    if (ui.name == aname)
                    {
                        // onDone replaces any done callback the animation had, after EnsureStopped
                        // has already fired the old one.
                        ui.PlayFromStart(null, onDone);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    Debug.LogError("Error animation : " + aname + " not found ( " + this.gameObject.name + " )");
                }
            }
        }

        void Update()
        {
            // Steps every armed, unfinished animation once per frame; a null cache is refetched by
            // the property.
            if (animations != null)
            {
                foreach (UIAnimation ui in animations)
                {
                    if (ui.animate && !ui.done)
                    {
                        ui.StepAndApply();
                    }
                }
            }
        }

        /// <summary>
        /// One shared GameObject hosts all of these tweens. It is created on first use, and each
        /// call adds a new UIAnimation component to it, destroyed once the tween is done. stepFunc
        /// receives the interpolated values instead of a GameObject being changed.
        /// </summary>
        public static void BasicAnimation(float duration, float valBegin, float valEnd, EaseType ease, System.Action<float, float> stepFunc, System.Action onDoneDelegate)
        {
            if (staticAnimationControl == null)
            {
                // The host is created only when none exists yet, and its Update steps every tween
                // added to it.
                staticAnimationControl = new GameObject("!StaticAnimations").AddComponent<UIAnimationControl>();
            }
            // A new UIAnimation component is added per call, so overlapping tweens run side by
            // side.
            UIAnimation aa = staticAnimationControl.gameObject.AddComponent<UIAnimation>();
            aa.Clear();
            // Alpha only sets the format. The keys below go into definedKeys, which
            // InsertKey_TransformAlpha fills without checking the format.
            aa.Alpha(0f);
            // Two Transform keys at 0 and 1 carry valBegin and valEnd with a linear per-key ease;
            // the overall shape comes from ease below.
            aa.InsertKey_TransformAlpha(0f, new UIAnimationKey_Transform()
            {
                _alpha = valBegin, alpha = true
            }, EaseType.EaseLinear);
            aa.InsertKey_TransformAlpha(1f, new UIAnimationKey_Transform()
            {
                _alpha = valEnd, alpha = true
            }, EaseType.EaseLinear);
            // definedKeys now holds two keys, so this marks the animation defined.
            aa.EndDefine();
            aa.duration = duration;
            // target stays null, so the steps send values to stepFunc.
            aa.targetDelegate = stepFunc;
            aa.ease = ease;
            // Clearing the cache makes the host's next Update fetch the components again,
            // including the new one.
            staticAnimationControl._animations = null;
            // When the tween ends, the component is destroyed and then onDoneDelegate runs.
            aa.PlayFromStart(null, () =>
            {
                Destroy(aa);
                if (onDoneDelegate != null) onDoneDelegate();
            });
        }
    }


    /// <summary>
    /// Base keyframe: a time on the 0..1 timeline plus a per-key ease. Applying is done through the
    /// LerpAndApply overloads.
    /// </summary>
    public class UIAnimationKey
    {
        /// <summary>
        /// Position on the animation's eased 0..1 timeline, compared by GetValues.
        /// </summary>
        public float t;
        /// <summary>
        /// Per-segment ease. StepAndApplyWithDelegateAsTarget applies the end key's ease to the
        /// local fraction.
        /// </summary>
        public EaseType ease = EaseType.EaseInOutQuad;


        public float GetTime()
        {
            return t;
        }

        /// <summary>
        /// Interpolates from this key toward _end by the fraction t and applies the result to targ.
        /// This base version throws, so applying needs a key type that overrides it.
        /// </summary>
        public virtual void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
        {
            throw new Exception("Not Implemented"); // is something defined in subclass
        }

        /// <summary>
        /// Delegate variant used when the values go to targetDelegate instead of a GameObject; this
        /// base version also throws.
        /// </summary>
        public virtual void LerpAndApply(Action<float, float> deleg, UIAnimationKey _end, float t)
        {
            throw new Exception("Not Implemented"); // is something defined in subclass
        }
    }
}
