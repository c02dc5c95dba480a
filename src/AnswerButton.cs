/*
 * Controls how one answer button looks during a round: the background widget's alpha, three
 * indicator sprites (a neutral white one plus the right and wrong ones) and the label's text and
 * colors. Awake and OnGameScreenActivating put the button in its neutral look at once.
 * SetFocusState marks the button after an answer is picked, and SetAndCrossfadeText animates it
 * back to neutral while swapping in the next text.
 */
using UnityEngine;
using System;
using UI;

public class AnswerButton : MonoBehaviour {
	public UIWidget bg;
	public UILabel label;
	public UISprite indicatorWhite;
	public UISprite indicatorRight;
	public UISprite indicatorWrong;
	public AnswerButton template;
	public string text;
	public Color fontColor = new Color(0f, 0f, 0f, 0f);
	public Color fontColorShadow = new Color(1f, 1f, 1f, 1f);
	public Color fontColorRight = new Color(1f, 1f, 1f, 1f);
	public Color fontColorRightShadow = new Color(0f, 0f, 0f, 1f);
	public Color fontColorWrong = new Color(1f, 1f, 1f, 1f);
	public Color fontColorWrongShadow = new Color(0f, 0f, 0f, 1f);
	
	public void OnGameScreenActivating() {
		label.text = string.Empty;
		bg.alpha = 1f;
		label.color = fontColor;
		label.effectColor = fontColorShadow;
		label.gameObject.SetActive(true);
		indicatorWhite.gameObject.SetActive(true);
		// The 157/255 alpha equals whiteMax in SetAndCrossfadeText, so the white indicator looks
		// the same whether it is reset here or faded in there.
		indicatorWhite.alpha = 157f / 255f;
		indicatorRight.gameObject.SetActive(false);
		indicatorRight.alpha = 83f / 255f;
		indicatorWrong.gameObject.SetActive(false);
		indicatorWrong.alpha = 117f / 255f;
	}

	/// <summary>
	/// Depth-first, pre-order search that starts at this object itself; the loop condition stops
	/// descending once a match is stored, so the first match in that order wins, and null is
	/// returned when no name matches.
	/// </summary>
	public GameObject FindDesentent(string name) {
		GameObject ret = null;
		Action<Transform, string> impl = null;
		impl = delegate (Transform tf, string n) {
			if (tf.name == n) {
				ret = tf.gameObject;
			}
			for(int i = 0; i < tf.childCount && ret == null; i++) {
				impl(tf.GetChild(i), n);
			}
		};
		impl(this.transform, name);	
		return ret;
	}

	// Use this for initialization
	void Awake () {
		SetReadyForAnswerNow();
	}
	
	void Start () {
	
	}
	
	/// <summary>
	/// The clicked button shows its right or wrong indicator at full background alpha. Every other
	/// button animates its background from 1 to 0.333 over 0.42 seconds, and the one holding the
	/// correct answer also shows the right indicator.
	/// </summary>
	public void SetFocusState(bool buttonIsClicked, bool correctAnswer) {
		if (buttonIsClicked) {
			bg.alpha = 1f;
			indicatorWhite.gameObject.SetActive (false);
			if (correctAnswer) {
				indicatorRight.gameObject.SetActive (true);
				indicatorRight.alpha = 83f / 255f;
				label.color = fontColorRight;
				label.effectColor = fontColorRightShadow;
			} else {
				indicatorWrong.gameObject.SetActive (true);
				indicatorWrong.alpha = 117f / 255f;
				label.color = fontColorWrong;
				label.effectColor = fontColorWrongShadow;
			}
		}
		else {
			if (correctAnswer) {
				indicatorRight.gameObject.SetActive (true);
				label.color = fontColorRight;
				label.effectColor = fontColorRightShadow;
				label.color = fontColor;
				label.effectColor = fontColorShadow;
			} else {
				indicatorRight.gameObject.SetActive (false);
				label.color = fontColor;
				label.effectColor = fontColorShadow;
			}
			// Only buttons that were not clicked run this dimming; when it ends, the correct one
			// hides its white indicator so the right indicator shows alone.
			UIAnimationControl.BasicAnimation( 0.42f,
			                                  1f, 0.333f,
			                                  EaseType.EaseInOutCubic,
			                                  delegate(float t, float v) {
				bg.alpha = v;
			}, delegate() {
				if (correctAnswer) {
					indicatorWhite.gameObject.SetActive(false);
				}
			});
		}
	}
	
	/// <summary>
	/// Sets the timed out state on.
	/// </summary>
	public void SetTimedOut() {
		Debug.LogError("Setting timed out on buttons");
		UIAnimationControl.BasicAnimation(0.42f, 1f, 0.3337f, EaseType.EaseInOutCubic, delegate(float t, float v) {
			bg.alpha = v;
		},delegate() {
			Debug.Log("Animation is done");
		});
	}
	
	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name='text'>
	/// Text.
	/// </param>
	public void SetText(string text) {
		this.text = text;
		label.text = text;
	}

	/// <summary>
	/// Sets the and crossfade text.
	/// </summary>
	/// <param name='_text'>
	/// _text.
	/// </param>
	public void SetAndCrossfadeText(string _text, System.Action deleg) {
		text = _text;
		// A background dimmed by SetFocusState is animated back up to full alpha.
		if (bg.alpha < 1f) {
			UIAnimationControl.BasicAnimation( 0.42f,
			                                  0.333f, 1f,
			                                  EaseType.EaseInOutCubic,
			                                  delegate(float t, float v) {
				bg.alpha = v;
			}, delegate() {
			});
		}
		// Only a button that was marked runs these fades: over 0.42 seconds the white indicator
		// rises from 0 to whiteMax, while the right or wrong indicator and the label colors blend
		// back to the defaults. Right and wrong are checked separately.
		if (!indicatorWhite.gameObject.activeInHierarchy) {
			float whiteMax = 0.615686f;
			if (indicatorRight.gameObject.activeInHierarchy) {
				indicatorWhite.gameObject.SetActive(true);
				indicatorWhite.alpha = 0f;
				UIAnimationControl.BasicAnimation( 0.42f,
			                                  0f, 1f,
			                                  EaseType.EaseLinear,
			                                  delegate(float t, float v) {
					indicatorWhite.alpha = whiteMax * v;
					indicatorRight.alpha = 1f - v;
					label.color = Color.Lerp(fontColorRight, fontColor, v);
					label.effectColor = Color.Lerp(fontColorRightShadow, fontColorShadow, v);
				}, delegate() {
				});
			} if (indicatorWrong.gameObject.activeInHierarchy) {
				indicatorWhite.gameObject.SetActive(true);
				indicatorWhite.alpha = 0f;
				UIAnimationControl.BasicAnimation( 0.42f,
				                                  0f, 1f,
				                                  EaseType.EaseLinear,
				                                  delegate(float t, float v) {
					indicatorWhite.alpha = whiteMax * v;
					indicatorWrong.alpha = 1f - v;
					label.color = Color.Lerp(fontColorWrong, fontColor, v);
					label.effectColor = Color.Lerp(fontColorWrongShadow, fontColorShadow, v);
				}, delegate() {
				});
			}
		}
		// The label swaps text after 0.21 seconds, half of the 0.42 second fades, and reads the
		// text field at that moment, so a later call within that gap decides the text shown.
		WorkerAction.WaitForSeconds(0.21f, delegate {
			SetText(text);
		});
	}
	
	/// <summary>
	/// Sets the ready for answer now.
	/// </summary>
	public void SetReadyForAnswerNow() {
		// Immediate reset with no animation, called from Awake; unlike OnGameScreenActivating, it
		// keeps the label text and leaves the right indicator at alpha 1.
		label.color = fontColor;
		label.effectColor = fontColorShadow;
		bg.alpha = 1f;
		indicatorWhite.gameObject.SetActive(true);
		indicatorRight.gameObject.SetActive(false);
		indicatorWrong.gameObject.SetActive(false);
		indicatorRight.alpha = 1f;
	}
}
