/*
 * Keyframe types for UI animations: each key holds start values, and LerpAndApply blends them
 * toward a second key of the same type at progress t, after reshaping t with the easing curve. The
 * result is written to a GameObject's transform, to its renderer material alpha or to an NGUI
 * widget's alpha. The end key is cast to the receiving key's own type, so passing a key of another
 * type throws an InvalidCastException. The transform key chooses its channels with boolean flags
 * and can read values from reference Transforms, while each remaining key covers a fixed set of
 * channels stored in its val fields.
 */
using System;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Multi-channel key: pos, rot, sca and alpha switch which channels are blended,
	/// affect_prs_transform decides whether the transform is written, and affect_a_materialcolor
	/// chooses between the material colour and an NGUI component for alpha.
	/// </summary>
	[Serializable]
	public class UIAnimationKey_Transform : UIAnimationKey
	{
		/// <summary>
		/// Values used when tf is null; _rot holds Euler angles in degrees because it is written
		/// straight to localEulerAngles.
		/// </summary>
		public Vector3 _pos = new Vector3(0, 0, 0);
		public Vector3 _rot = new Vector3(0, 0, 0);
		public Vector3 _sca = new Vector3(1, 1, 1);
		public float _alpha = 0;

		public bool pos = true;
		public bool rot = true;
		public bool sca = false;
		public bool alpha = false;

		public bool affect_prs_transform = true;
		public bool affect_a_materialcolor = true;
		public bool affect_a_newgui_spriteOrTexture = true;

		/// <summary>
		/// When set, this Transform's local position, rotation and scale replace _pos, _rot and
		/// _sca. Position and scale check the start and end keys separately, but the rotation
		/// branch reads end.tf whenever this.tf is set, so in that case both keys need one.
		/// </summary>
		public Transform tf = null;
		public float num1, num2, num3;

		public UIAnimationKey_Transform()
		{

		}

		/// <summary>
		/// Callback form: only the alpha channel is computed, and targ receives the eased t
		/// together with the blended alpha; position, rotation and scale are ignored here.
		/// </summary>
		public override void LerpAndApply(Action<float, float> targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Transform end = (UIAnimationKey_Transform)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}
			if ((sca == false) && (pos == false) && (rot == true))
			{

			}
			if (alpha == false)
			{

			}
			// The easing curve comes from the end key, not from this one, so each segment is
			// shaped by the key it moves toward.
			t = Eases.GetEase(t, end.ease);

			if (this.alpha)
			{
				float alpha = Mathf.Lerp(this._alpha, end._alpha, t);
				targ.Invoke(t, alpha);
			}

		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Transform end = (UIAnimationKey_Transform)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);

			if (this.affect_prs_transform)
			{
				if (pos)
				{
					// Example: _pos (0,0,0) to an end _pos of (100,0,0) at eased t 0.25 gives a
					// local position of (25,0,0).
					Vector3 newPos = Vector3.Lerp(this.tf != null ? this.tf.localPosition : this._pos, end.tf != null ? end.tf.localPosition : end._pos, t);
					targ.gameObject.transform.localPosition = newPos;
				}
				if (rot)
				{
					if (this.tf != null)
					{
						// Quaternion.Lerp blends between the two reference rotations, while the
						// else branch blends Euler angles component by component, so 350 to 10
						// degrees sweeps back through 180 rather than crossing 0.
						Quaternion newRot = Quaternion.Lerp(this.tf.localRotation, end.tf.localRotation, t);					
						targ.gameObject.transform.localRotation = newRot;
					}
					else
					{
						Vector3 newRot = Vector3.Lerp(this._rot, end._rot, t);					
						targ.gameObject.transform.localEulerAngles = newRot;
					}
				}
				if (sca)
				{
					Vector3 newSca = Vector3.Lerp(this.tf != null ? this.tf.localScale : this._sca, end.tf != null ? end.tf.localScale : end._sca, t);
					targ.gameObject.transform.localScale = newSca;
				}
			}
			if (this.alpha)
			{
				float alpha = Mathf.Lerp(this._alpha, end._alpha, t);

				if (this.affect_a_materialcolor)
				{
					// Alpha goes into the renderer's material colour with RGB kept unchanged, so
					// targ needs a Renderer on this path.
					Color c = targ.renderer.material.color;
					c.a = alpha;
					targ.renderer.material.color = c;
				}
				else
				{
					//NEW NGUI!


					UIRect r = null;
					// NGUI path: the alpha goes to the first component found, in the order
					// UISprite, UITexture, UIWidget, UIPanel.
					UISprite sp = targ.gameObject.GetComponent<UISprite>();


					if (sp == null)
					{
						UITexture tx = targ.gameObject.GetComponent<UITexture>();
						if (tx != null)
						{
							r = tx;
						}
						else
						{
							UIWidget wi = targ.gameObject.GetComponent<UIWidget>();
							if (wi != null)
							{
								r = wi;
							}
							else
							{
								UIPanel pa = targ.gameObject.GetComponent<UIPanel>();
								if (pa != null)
								{
									r = pa;
									return;
								}
								else
								{
									Debug.LogError("Error no sprite or texture availavble");
								}
							}
						}
					}
					else
					{
						r = sp;
					}


					if (r != null)
					{
						r.alpha = alpha;

						// Shifts x by 0.00001 and back, so the final local position is unchanged
						// but is assigned twice.
						Vector3 localPos = r.transform.localPosition;
						localPos.x -= 0.00001f;
						r.transform.localPosition = localPos;
						localPos.x += 0.00001f;
						r.transform.localPosition = localPos;
								
					}
					else
					{
						Debug.LogError("Error couldnt find target NGUI component");
					}

				}

			}
		}
	}







	[Serializable]
	public class UIAnimationKey_Position : UIAnimationKey
	{
		public Vector2 val;

		public UIAnimationKey_Position()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Position end = (UIAnimationKey_Position)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);

			Vector2 newPos = Vector2.Lerp(this.val, end.val, t);

			// Only x and y are replaced; the current z of localPosition is kept.
			Vector3 old = targ.gameObject.transform.localPosition;
			old.x = newPos.x;
			old.y = newPos.y;
			targ.gameObject.transform.localPosition = old;
		}
	}


	public class UIAnimationKey_PositionAndAlpha : UIAnimationKey
	{
		public Vector2 val0;
		public float val1;

		public UIAnimationKey_PositionAndAlpha()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_PositionAndAlpha end = (UIAnimationKey_PositionAndAlpha)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);

			Vector2 newPos = Vector2.Lerp(this.val0, end.val0, t);
			float alpha = Mathf.Lerp(this.val1, end.val1, t);

			// Assigning the Vector2 converts it to a Vector3 with z set to 0, so unlike
			// UIAnimationKey_Position this key also resets z.
			targ.gameObject.transform.localPosition = newPos;

			Color c = targ.renderer.material.color;
			c.a = alpha;
			targ.renderer.material.color = c;
		}
	}


	public class UIAnimationKey_Rotation : UIAnimationKey
	{
		public float val0;
		/// <summary>
		/// Selects the rotation axis: 1 is X, 2 is Y and 3 is Z, and the other two Euler angles are
		/// set to 0 on every call.
		/// </summary>
		public int axis = 2;

		public UIAnimationKey_Rotation()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Rotation end = (UIAnimationKey_Rotation)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			float newRot = Mathf.Lerp(this.val0, end.val0, t);


			// val0 is in radians: a start of 0 and an end of π at eased t 0.5 give π/2, which is
			// written as 90 degrees.
			newRot *= Mathf.Rad2Deg;


			if (axis == 1)//X
			{
				targ.transform.localEulerAngles = new Vector3(newRot, 0.0f, 0.0f);
			}
			else if (axis == 2)//Y
			{
				targ.transform.localEulerAngles = new Vector3(0.0f, newRot, 0.0f);
			}
			else if (axis == 3)//Z
			{
				targ.transform.localEulerAngles = new Vector3(0.0f, 0.0f, newRot);
			}
			else
			{
				Debug.LogError("Invalid axis : " + axis);
			}

		}
	}


	public class UIAnimationKey_RotationScale : UIAnimationKey
	{
		public float val0;//euler radians
		public float val1;

		public UIAnimationKey_RotationScale()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_RotationScale end = (UIAnimationKey_RotationScale)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			float newRot = Mathf.Lerp(this.val0, end.val0, t);
			float newSca = Mathf.Lerp(this.val1, end.val1, t);

			newRot *= Mathf.Rad2Deg;

			// Rotates about Z only and applies val1 as a uniform scale on all three axes; for
			// example, val1 from 0.5 to 1 at eased t 0.5 gives a scale of (0.75,0.75,0.75).
			targ.transform.localEulerAngles = new Vector3(0.0f, 0.0f, newRot);
			targ.transform.localScale = Vector3.one * newSca;

		}
	}



	public class UIAnimationKey_RotationScaleAlpha : UIAnimationKey
	{
		public float val0;//euler radians
		public float val1;
		public float val2;

		public UIAnimationKey_RotationScaleAlpha()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_RotationScaleAlpha end = (UIAnimationKey_RotationScaleAlpha)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			float newRot = Mathf.Lerp(this.val0, end.val0, t);
			float newSca = Mathf.Lerp(this.val1, end.val1, t);
			float alpha = Mathf.Lerp(this.val2, end.val2, t);

			newRot *= Mathf.Rad2Deg;

			targ.transform.localEulerAngles = new Vector3(0.0f, 0.0f, newRot);
			targ.transform.localScale = Vector3.one * newSca;

			// val2 is the alpha, written into the renderer material colour with RGB kept
			// unchanged.
			Color c = targ.renderer.material.color;
			c.a = alpha;
			targ.renderer.material.color = c;

		}
	}



	public class UIAnimationKey_ScaleAlpha : UIAnimationKey
	{
		public float val0;
		public float val1;
		public float val2;

		public UIAnimationKey_ScaleAlpha()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_ScaleAlpha end = (UIAnimationKey_ScaleAlpha)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			// val0 is the uniform scale and val1 the material alpha.
			float newSca = Mathf.Lerp(this.val0, end.val0, t);
			float alpha = Mathf.Lerp(this.val1, end.val1, t);


			targ.transform.localScale = Vector3.one * newSca;

			Color c = targ.renderer.material.color;
			c.a = alpha;
			targ.renderer.material.color = c;

		}
	}



	public class UIAnimationKey_Alpha : UIAnimationKey
	{
		public float val0;

		public UIAnimationKey_Alpha()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Alpha end = (UIAnimationKey_Alpha)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			float alpha = Mathf.Lerp(this.val0, end.val0, t);

			if (targ != null)
			{
				targ.transform.localEulerAngles = new Vector3(0.0f, 0.0f, alpha);
			}


		}
	}

	public class UIAnimationKey_Scale : UIAnimationKey
	{
		public float val0;

		public UIAnimationKey_Scale()
		{
		}

		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Scale end = (UIAnimationKey_Scale)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);


			// Uniform scale: val0 from 2 to 4 at eased t 0.5 gives a localScale of (3,3,3).
			float scale = Mathf.Lerp(this.val0, end.val0, t);

			targ.transform.localScale = Vector3.one * scale;
		}
	}

	/// <summary>
	/// Only the end key's ease is evaluated; targ is never modified.
	/// </summary>
	public class UIAnimationKey_Nothing : UIAnimationKey
	{
		public float val0;

		public UIAnimationKey_Nothing()
		{
		}

		//this is juste to wait for things
		public override void LerpAndApply(GameObject targ, UIAnimationKey _end, float t)
		{
			UIAnimationKey_Nothing end = (UIAnimationKey_Nothing)_end;
			if (end == null)
			{
				Debug.LogError("Error end is not set so we cannot LERP");
			}

			t = Eases.GetEase(t, end.ease);
		}
	}



}
