/*
 * Bends a TextMeshProUGUI label along VertexCurve: each visible character's quad is lifted by the
 * curve value at its horizontal position and rotated to follow the curve's slope. A coroutine
 * started in Start, and again in OnEnable after an earlier OnDisable, polls for changes. It
 * rebuilds the mesh only when the text, CurveScale or the curve's second key value changes. The
 * warped vertices are pushed straight to the CanvasRenderer, with TMP's own rendering switched
 * off.
 */
using UnityEngine;
using System.Collections;

using TMPro;

public class TextMeshProUGUIWarp : MonoBehaviour
{
	public bool curveBasedOnTextboxWidth;

	private TextMeshProUGUI _textComponent;
	
	/// <summary>
	/// Set on disable, so the first OnEnable (which runs before Start) does not start a second
	/// coroutine alongside the one Start launches.
	/// </summary>
	private bool _firstTimeComplete = false;

	private void Awake()
	{
		_textComponent = gameObject.GetComponent<TextMeshProUGUI>();
	}

	private void Start()
	{
		// With Clamp, positions outside the key range take the value of the nearest end key.
		VertexCurve.preWrapMode = WrapMode.Clamp;
		VertexCurve.postWrapMode = WrapMode.Clamp;

		if(timesByTenForSomeReasonOnStartButICantChangeItSoIDontMessUpExisting)
		{
			// The flag defaults to true, so CurveScale is multiplied by ten once per Start, and an
			// inspector value of 1 acts as 10.
			CurveScale *= 10f;
		}
		
		StartCoroutine(AnimateVertexPositionsWarp(_textComponent));
	}

	private void OnDisable()
	{
		_firstTimeComplete = true;
	}

	private void OnEnable()
	{
		if(_firstTimeComplete)
		{
			StartCoroutine(AnimateVertexPositionsWarp(_textComponent));				
		}			
	}

	public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 2.0f), new Keyframe(0.5f, 0), new Keyframe(0.75f, 2.0f), new Keyframe(1, 0));

	public float AngleMultiplier = 1.0f;
	public float SpeedMultiplier = 1.0f;
	public float CurveScale = 1.0f;

	public bool timesByTenForSomeReasonOnStartButICantChangeItSoIDontMessUpExisting = true;

	AnimationCurve CopyAnimationCurve(AnimationCurve curve)
	{
		// Copies the key array so the later comparison still sees the old values after VertexCurve
		// is edited.
		return new AnimationCurve() { keys = curve.keys };
	}

	IEnumerator AnimateVertexPositionsWarp(TextMeshProUGUI textComponent)
	{
		textComponent.ForceMeshUpdate();
		CanvasRenderer uiRenderer = textComponent.canvasRenderer;

		Mesh mesh = textComponent.textInfo.meshInfo.mesh;

		// Starting at 0 forces a first rebuild whenever CurveScale is nonzero.
		float old_CurveScale = 0;
		AnimationCurve old_curve = CopyAnimationCurve(VertexCurve);

		while(true)
		{
			// Only the value of key 1 is compared, so VertexCurve needs at least two keys. Edits
			// to other keys or to key times do not trigger a rebuild by themselves.
			if(!textComponent.havePropertiesChanged && old_CurveScale == CurveScale && old_curve.keys[1].value == VertexCurve.keys[1].value)
			{
				yield return null;
				continue;
			}

			old_CurveScale = CurveScale;
			old_curve = CopyAnimationCurve(VertexCurve);

			// ForceMeshUpdate regenerates unwarped vertices in textInfo, so each rebuild starts
			// flat instead of bending the already bent positions.
			textComponent.renderMode = TextRenderFlags.DontRender;
			textComponent.ForceMeshUpdate();

			TMP_TextInfo textInfo = textComponent.textInfo;
			int characterCount = textInfo.characterCount;

			// This continue skips the wait and goes straight back to the change check.
			if(characterCount == 0)
			{
				continue;
			}

			Vector3[] vertices = textInfo.meshInfo.vertices;

			float boundsMinX;
			float boundsMaxX;

			// The curve's 0..1 range spans either the RectTransform width or the rendered text
			// bounds.
			if(curveBasedOnTextboxWidth)
			{
				boundsMinX = textComponent.rectTransform.rect.min.x;
				boundsMaxX = textComponent.rectTransform.rect.max.x;
			}
			else
			{
				boundsMinX = textComponent.bounds.min.x;
				boundsMaxX = textComponent.bounds.max.x;
			}

			for(int i = 0; i < characterCount; i++)
			{
				if(!textInfo.characterInfo[i].isVisible)
				{
					continue;
				}

				int vertexIndex = textInfo.characterInfo[i].vertexIndex;
				// The horizontal midpoint of vertices 0 and 2, at the character's baseline. The
				// quad is shifted so this point is the origin, rotated and lifted there, then
				// shifted back.
				Vector3 offsetToMidBaseline = new Vector2((vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);
				vertices[vertexIndex + 0] += -offsetToMidBaseline;
				vertices[vertexIndex + 1] += -offsetToMidBaseline;
				vertices[vertexIndex + 2] += -offsetToMidBaseline;
				vertices[vertexIndex + 3] += -offsetToMidBaseline;

				// For example, bounds -100..100 and a character centered at 50 give x0 = 0.75,
				// where the default curve peaks at 2, so y0 = 2 × CurveScale.
				float x0 = (offsetToMidBaseline.x - boundsMinX) / (boundsMaxX - boundsMinX); // Character's position relative to the bounds of the mesh.
				// A tiny step gives a finite-difference slope of the curve at x0.
				float x1 = x0 + 0.0001f;
				float y0 = VertexCurve.Evaluate(x0) * CurveScale;
				float y1 = VertexCurve.Evaluate(x1) * CurveScale;

				Vector3 horizontal = new Vector3(1, 0, 0);
				Vector3 tangent = new Vector3(x1 * (boundsMaxX - boundsMinX) + boundsMinX, y1) - new Vector3(offsetToMidBaseline.x, y0);
				// Acos of the dot product gives the unsigned angle between the tangent and +X, and
				// 57.2957795 converts it from radians to degrees.
				float dot = Mathf.Acos(Vector3.Dot(horizontal, tangent.normalized)) * 57.2957795f;

				Vector3 cross = Vector3.Cross(horizontal, tangent);
				// The sign of the cross product's z picks the direction, so a tangent falling at
				// 10 degrees becomes 350.
				float angle = cross.z > 0 ? dot : 360 - dot;

				// The lift and the rotation apply about the origin, which after the earlier shift
				// is the character's mid-baseline point.
				Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, y0, 0), Quaternion.Euler(0, 0, angle), Vector3.one);

				vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 0]);
				vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 1]);
				vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 2]);
				vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertexIndex + 3]);

				vertices[vertexIndex + 0] += offsetToMidBaseline;
				vertices[vertexIndex + 1] += offsetToMidBaseline;
				vertices[vertexIndex + 2] += offsetToMidBaseline;
				vertices[vertexIndex + 3] += offsetToMidBaseline;
			}

			// The mesh gets the warped vertices together with the current UVs and colors before it
			// is handed to the renderer.
			mesh.vertices = vertices;
			mesh.uv = textInfo.meshInfo.uvs0;
			mesh.uv2 = textInfo.meshInfo.uvs2;
			mesh.colors32 = textInfo.meshInfo.colors32;
			mesh.RecalculateBounds();
			
			uiRenderer.SetMesh(mesh);

			// After a rebuild the loop waits 0.025 s, and while nothing changes it checks every
			// frame.
			yield return new WaitForSeconds(0.025f);
		}
	}
}
