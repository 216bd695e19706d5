/*
 * Draws a horizontal progress bar as a center strip of repeated sprite tiles, with a half-disc cap
 * on the right and, when _leftIsRounded is set, one on the left. Start allocates the material
 * array and calls SetupRenderer, which creates the child cap objects, copies the renderer's
 * material and calls CreateMesh and then UpdateUv. CreateMesh sets _setup, which Update needs
 * before it animates anything. SetMaxAndMinValues must run before SetCurrentValue, because it
 * supplies the value and scale ranges that the target scale is mapped through. SetCurrentValue
 * fires the start callback, and Update then moves the scale toward the target each frame, rebuilds
 * the strip, slides the right cap to its end and fires the stop callback on arrival.
 */
using UnityEngine;
using System.Collections;
using System;

public class AnimatedProgressBar : MonoBehaviour
{
	/// <summary>
	/// Width and height of one tile of the center strip, in local units; one unit of scale equals
	/// one tile width.
	/// </summary>
	public float _spriteWidth = 28;
	public float _spriteHeight = 14;
	public bool _leftIsRounded;

	public MeshFilter _meshFilter;
	public MeshRenderer _meshRenderer;
	public Mesh _mesh;
	public Transform _t;
	public GameObject _go;
	public tk2dSlicedSprite _bg;
	public bool _setup;

	/// <summary>
	/// Units of scale per second; each SetCurrentValue recomputes it.
	/// </summary>
	private float _barScaleSpeed;
	
	public float _maxScale;
	public float _minScale;
	public float _bgScaleDifference;
	private float _scaleDifference;
	/// <summary>
	/// Seconds one animation takes: the speed is set so that the distance to the new target is
	/// covered in this time, whatever that distance is.
	/// </summary>
	public float _barScaleTimeTuningValue = 0.25f;

	public float _bgMaxScale = 436;
	public float _bgMinScale = 20;

	public double _maxValue;
	public double _minValue;
	private double _valueDifference;
	public double _currentValue;

	public float _targetScale;
	public float _currentScale;
	/// <summary>
	/// Animated scale, which may go below zero when _minScale or the value is below zero;
	/// _currentScale is this value clamped at zero, and the center strip is built from that.
	/// </summary>
	public float _currentScaleSmallerThanZero;
	/// <summary>
	/// Set while the scale is below zero, so the caps are restored once when the scale returns to
	/// zero or above.
	/// </summary>
	public bool _wasSmall;
	public bool _shouldUpdate;
	
	public Transform _barEndT;
	public Mesh _leftMesh;
	public Mesh _rightMesh;
	public Transform _leftT;
	public Transform _rightT;
	public Material _rightMat;
	public Material _defaultMat;
	public Material[] _materials;

	public int _numRoundedCornerSections;
	public float _cornerRadius;
	
	public bool _immediately;

	private event Action _onStartMoving;
	private event Action _onStopMoving;

	public void AddOnMovingCallbacks(Action startCb, Action stopCb)
	{
		_onStartMoving += startCb;
		_onStopMoving += stopCb;
	}

	public void RemoveOnMovingCallbacks(Action startCb, Action stopCb)
	{
		_onStartMoving -= startCb;
		_onStopMoving -= stopCb;
	}

	/// <summary>
	/// Normal horizontal scale of the caps; below zero they are lerped from this toward zero width.
	/// </summary>
	private Vector3 _sidesScale = new Vector3(0.2f, 1f, 1f);

	public void SetMaxAndMinValues(double minValue, double maxValue) 
	{
		_maxValue = maxValue;
		_minValue = minValue;
		_valueDifference = maxValue - minValue;

		_scaleDifference = _maxScale - _minScale;
		_bgScaleDifference = _bgMaxScale - _bgMinScale;

		SetCurrentValue(minValue);
	}
	
	public void SetCurrentValue(double currentValue, bool immediately = false)
	{
		// Only the upper end is clamped; a value under _minValue gives a target below _minScale.
		_currentValue = Math.Min(currentValue, _maxValue);
		// Example: min 0, max 100, _minScale 0, _maxScale 10 and value 25 give a target of 0.25 *
		// 10 + 0 = 2.5 tiles; from a current 0.5 with tuning 0.25, the speed is 2 / 0.25 = 8 per
		// second.
		_targetScale = (float)((_currentValue - _minValue) / _valueDifference) * _scaleDifference + _minScale;
	    _barScaleSpeed = Mathf.Abs((_targetScale - _currentScaleSmallerThanZero) / _barScaleTimeTuningValue);

		_shouldUpdate = true;
		_immediately = immediately;

        // The start callback fires on every call, even when the target equals the current scale.
        if (_onStartMoving != null)
		{
            _onStartMoving();
		}

		// The animated scale jumps at once, but _shouldUpdate stays set, so Update still runs one
		// pass to rebuild the mesh and positions.
		if (_immediately)
        {
            _currentScaleSmallerThanZero = _targetScale;
		}
	}

	private void Update() 
	{
		// CreateMesh sets _setup, so nothing animates before the meshes exist.
		if (_shouldUpdate && _setup)
		{
			if (_immediately)
            {
                _currentScaleSmallerThanZero = _targetScale;
            }
			else
			{
                // MoveTowards lands exactly on the target, and the equality check that ends the
                // animation relies on that.
                _currentScaleSmallerThanZero = Mathf.MoveTowards(_currentScaleSmallerThanZero, _targetScale, _barScaleSpeed * Time.deltaTime);
			}
			
			if (_currentScaleSmallerThanZero >= 0.0f)
			{
				_currentScale = _currentScaleSmallerThanZero;
			}
			else
			{
				_currentScale = 0.0f;
			}
			
			CreateCenterMesh();
			
			// The offset is the fractional part of the scale (2.3 gives 0.3), so the right cap's
			// texture continues where the cropped last tile ends.
			_rightMat.mainTextureOffset = new Vector2(_currentScale - Mathf.Floor(_currentScale), 1f);

			if (_currentScaleSmallerThanZero < 0f)
			{
				_wasSmall = true;
				// Where _minScale is negative, this ratio runs from 0 at zero scale to 1 at
				// _minScale; for example -0.5 / -1 = 0.5.
				float tmpMeshScale = _currentScaleSmallerThanZero / _minScale;

				_rightT.localPosition = Vector3.zero;
				_barEndT.localPosition = _rightT.localPosition;
				
				// Without a left cap, the whole range shrinks the right cap. With one, the first
				// half (ratio up to 0.5, doubled to 0..1) shrinks the right cap and the second
				// half shrinks the left cap.
				if (!_leftIsRounded || tmpMeshScale <= 0.5f)
				{
					_rightT.localScale = Vector3.Lerp(_sidesScale, new Vector3(0f, 1f, 1f), tmpMeshScale * (_leftIsRounded ? 2f : 1f)); 
					// The texture scale follows the cap's width, so the texture is cropped rather
					// than squeezed.
					_rightMat.mainTextureScale = new Vector2(_rightT.localScale.x, 1f);
					
					if (_leftIsRounded)
					{
						_leftT.localScale = new Vector3(1f, 1f, 1f);
						_leftT.localPosition = Vector3.zero;
					}
				}
				else
				{
					// Remaps 0.5..1 to 0..1 (0.75 becomes 0.5), so the left cap shrinks to zero
					// width and half height while shifting by fractions of the corner radius.
					tmpMeshScale = (tmpMeshScale - 0.5f) * 2f;
                    _rightT.localScale = Vector3.zero;
					_rightMat.mainTextureScale = new Vector2(1f, 1f);


                    if (_leftIsRounded)
					{
                        _leftT.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), new Vector3(0f, 0.5f, 1f), tmpMeshScale);
                        _leftT.localPosition = Vector3.Lerp(new Vector3(0f, 0f, 0f), new Vector3(-_cornerRadius * 0.75f, _cornerRadius * 0.5f, 0f), tmpMeshScale);
					}
				}
			}
			else
			{
				// Runs once on returning from below zero, to undo the cap scales and texture scale
				// that the negative branch changed.
				if (_wasSmall)
				{
					_wasSmall = false;
					if (_leftIsRounded)
					{
                        _leftT.localScale = _sidesScale;
                        _leftT.localPosition = Vector3.zero;
						_rightT.localScale = _leftT.localScale;
					}
					else
					{
						_rightT.localScale = _sidesScale;
					}
					_rightMat.mainTextureScale = new Vector2(1f, 1f);
				}
				
				// The right cap sits at the end of the strip, whose length is _currentScale *
				// _spriteWidth; for example 2.5 * 28 = 70.
				_rightT.localPosition = new Vector3(_currentScale * _spriteWidth, 0f, 0f);
				_barEndT.localPosition = _rightT.localPosition;
            }

			if (_currentScaleSmallerThanZero == _targetScale)
			{
				_shouldUpdate = false;

                // The stop callback is skipped when the bar is at or beyond _maxScale.
                if (_onStopMoving != null && _currentScale < _maxScale)
				{
                    _onStopMoving();
				}
			}
		}
	}

	/// <summary>
	/// _materials must exist before SetupRenderer fills it: index 0 for the center, 1 for the right
	/// cap and, with a left cap, 2.
	/// </summary>
	private void Start()
	{
		if (_leftIsRounded)
		{
			_materials = new Material[3];
		}
		else
		{
			_materials = new Material[2];
		}
		
		if (!_setup)
		{
			SetupRenderer();
		}
		
		CreateCenterMesh();
	}
	
	/// <summary>
	/// Does nothing once _setup is true. Otherwise it removes cap and bar-end children left from an
	/// earlier setup with DestroyImmediate, so they are gone before the new ones are made.
	/// </summary>
	public void SetupRenderer()
	{
		if (_setup)
		{
			return;
		}
		
		_t = transform;
        _go = gameObject;

		if (_leftT)
		{
			DestroyImmediate(_leftT.gameObject);
		}
				
		if (_rightT)
		{
			DestroyImmediate(_rightT.gameObject);
		}
				
		if (_barEndT)
		{
			DestroyImmediate(_barEndT.gameObject);
		}

        GameObject barEnd = new GameObject("bar end");
        _barEndT = barEnd.transform;
        _barEndT.parent = _t;
        _barEndT.localScale = new Vector3(1f, 1f, 1f);
        _barEndT.localPosition = Vector3.zero;

        // Copies the renderer's shared material so that later texture scale and offset changes
        // leave the asset alone; wrapMode is set on the texture itself, so it applies wherever
        // that texture is used.
        _defaultMat = new Material(_meshRenderer.sharedMaterial);

        if (_defaultMat.mainTexture != null)
        {
	        _defaultMat.mainTexture.wrapMode = TextureWrapMode.Repeat;
        }
        
        _defaultMat.hideFlags = HideFlags.DontSave;
        _defaultMat.mainTextureScale = new Vector2(1f, 1f);

        if (_leftIsRounded)
		{
			// Each cap gets its own copy of _defaultMat, so the right cap's texture offset and
			// scale don't move the center strip's texture.
			GameObject side = MakeCorner("left", new Material(_defaultMat));
			side.layer = Layers.uiLayerMask;
			_leftMesh = side.GetComponent<MeshFilter>().sharedMesh;
			_leftT = side.transform;
            _leftT.localScale = _sidesScale;
			
			if (side.GetComponent<Renderer>().sharedMaterial.mainTexture != null)
			{
	            side.GetComponent<Renderer>().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
			}
			
			_materials[2] = side.GetComponent<Renderer>().sharedMaterial;
		}

		GameObject side2 = MakeCorner("right", new Material(_defaultMat));
		side2.layer = Layers.uiLayerMask;
		_rightMesh = side2.GetComponent<MeshFilter>().sharedMesh;
		_rightT = side2.transform;
		_rightT.localScale = _sidesScale;
		_rightMat = side2.GetComponent<Renderer>().sharedMaterial;
		
		if (_rightMat.mainTexture != null)
		{
			_rightMat.mainTexture.wrapMode = TextureWrapMode.Repeat;
		}
		
		_materials[1] = side2.GetComponent<Renderer>().sharedMaterial;


		_mesh = new Mesh();
		_mesh.name = "animated progres bar mesh";
        _mesh.hideFlags = HideFlags.DontSave;


		_meshFilter = GetComponent<MeshFilter>();
		_meshFilter.sharedMesh = _mesh;
		_meshRenderer = GetComponent<MeshRenderer>();
		_meshRenderer.sharedMaterial = _defaultMat;
		_materials[0] = _meshRenderer.sharedMaterial;

        // The stored callback receives _barEndT and is then cleared, so it runs once.
        if (_onTransformCreateCallback != null)
        {
            _onTransformCreateCallback(_barEndT);
            _onTransformCreateCallback = null;
        }
        
        // CreateMesh must come before UpdateUv, because it sets the _cornerRadius that UpdateUv
        // reads.
        CreateMesh();
        UpdateUv();
		InitShader();

        StartCoroutine(InitFX());
	}

    Action<Transform> _onTransformCreateCallback;
    public void AddOnTransformCreateCallback(Action<Transform> cb)
    {
        // If the caps already exist, the callback gets _rightT immediately; otherwise only one
        // callback is kept, a later one replaces it, and it receives _barEndT during setup.
        if (_rightT != null)
        {
            cb(_rightT);
        }
        else
        {
		    _onTransformCreateCallback = cb;
        }
    }

	/// <summary>
	/// Creates a child object named after the side, with its own mesh and the given material, at
	/// the parent's origin; _t must already be set.
	/// </summary>
	GameObject MakeCorner(string side, Material mat)
	{
        mat.hideFlags = HideFlags.DontSave;

		GameObject sideObj = new GameObject(side + " side");

		MeshFilter meshFilter1 = sideObj.AddComponent<MeshFilter>();
		
		MeshRenderer meshRenderer1 = sideObj.AddComponent<MeshRenderer>();
		meshRenderer1.sharedMaterial = mat;
				
		meshFilter1.mesh = new Mesh();
		meshFilter1.mesh.name = "animated progress bar mesh corner";
        meshFilter1.mesh.hideFlags = HideFlags.DontSave;
		
		sideObj.transform.parent = _t;
		sideObj.transform.localPosition = Vector3.zero;
		sideObj.transform.localScale = new Vector3(1f, 1f, 1f);

		return sideObj;
	}


	/// <summary>
	/// Builds UVs in the order CreateMesh makes the fan vertices: center (0, 0.5), top (0, 1), then
	/// N arc points from top to bottom. x is scaled by radius over width (7/28 = 0.25), and y maps
	/// the sine from -1..1 to 0..1; with N = 4, y is about 0.85, 0.5, 0.15, 0. The left cap uses
	/// the same UVs with x negated.
	/// </summary>
	void UpdateUv()
	{
		int uvIndex = -1;
		Vector2[] uvs = new Vector2[2 + _numRoundedCornerSections];
		float normalizedCornerRadius = _cornerRadius / _spriteWidth;
		
        uvs[++uvIndex] = new Vector3(0f, 0.5f, 0f);
        uvs[++uvIndex] = new Vector3(0f, 1f, 0f);

		float angleStart = Mathf.PI * 0.5f;
		float angleStep = -Mathf.PI / _numRoundedCornerSections;
		
		for (int i = 0; i < _numRoundedCornerSections; i++)
		{
			float x = Mathf.Cos(angleStart + angleStep * (i + 1)) * normalizedCornerRadius;
			float y = Mathf.Sin(angleStart + angleStep * (i + 1));
			y = ((y + 1f) / 2f);

            uvs[++uvIndex] = new Vector3(x, y, 0f);
		}
		
		_rightMesh.uv = uvs;

		if (_leftIsRounded)
		{
			for (int i = 0; i < uvs.Length; i++)
			{
				uvs[i] = new Vector2(-uvs[i].x, uvs[i].y);
			}
			_leftMesh.uv = uvs;
		}
	}
	
	void InitShader()
	{
	}
	
	public Transform _rightSideFXPrefab;
	Transform _rightSideFX;
	
	/// <summary>
	/// After 3 seconds, creates the effect once at the right cap and parents it there so it moves
	/// with the cap.
	/// </summary>
	IEnumerator InitFX()
	{
		yield return new WaitForSeconds(3f);
		
		if (_rightSideFXPrefab != null && _rightSideFX == null)
		{
			_rightSideFX = Instantiate(_rightSideFXPrefab, _rightT.position, Quaternion.identity);
			_rightSideFX.parent = _rightT;
			_rightSideFX.localScale = Vector3.one;
			
			ParticleSystem ps = _rightSideFX.GetComponentInChildren<ParticleSystem>();
			if (ps != null)
			{
				ps.Play();
			}
		}
	}
	
	/// <summary>
	/// Builds ceil(scale) quads, each _spriteWidth wide, with the last one narrowed to the
	/// fractional remainder. Scale 2.3 gives widths 28, 28 and 8.4 (64.4 in total), and the last
	/// tile's UVs end at 0.3 so its texture is cut rather than squeezed. Scale 2 gives two full
	/// tiles; zero gives an empty mesh.
	/// </summary>
	public void CreateCenterMesh()
	{
		int numOfSprites = Mathf.CeilToInt(_currentScale);
		float lastUv = _currentScale - (numOfSprites - 1f);
		
		Vector3[] vertices = new Vector3[(4 * (numOfSprites))];
		
		float xPos = 0.0f;
		
		for (int i = 0; i < numOfSprites; i++)
		{
			float width = _spriteWidth;
			if (i == numOfSprites - 1)
			{
				width *= lastUv;
			}
			
			vertices[((i) * 4) + 0] = new Vector3(xPos + 0.0f, 0, 0.0f);
			vertices[((i) * 4) + 1] = new Vector3(xPos + width, 0, 0.0f);
			vertices[((i) * 4) + 2] = new Vector3(xPos + 0.0f, _spriteHeight, 0.0f);
			vertices[((i) * 4) + 3] = new Vector3(xPos + width, _spriteHeight, 0.0f);
			
			xPos += width;
		}
		
		
		int[] triangles = new int[numOfSprites * 6];
		
		for (int i = 0; i < numOfSprites; i++)
		{
			// Two triangles per quad, (0,3,1) and (2,3,0), share the diagonal from bottom left to
			// top right.
			triangles[(i * 6) + 0] = (i * 4) + 0;
			triangles[(i * 6) + 1] = (i * 4) + 3;
			triangles[(i * 6) + 2] = (i * 4) + 1;
			triangles[(i * 6) + 3] = (i * 4) + 2;
			triangles[(i * 6) + 4] = (i * 4) + 3;
			triangles[(i * 6) + 5] = (i * 4) + 0;
		}
		
		Vector2[] uvs = new Vector2[(4 * (numOfSprites))];
		
		for (int i = 0; i < numOfSprites; i++)
		{
			if (i == numOfSprites - 1)
			{
				uvs[(i * 4) + 0] = new Vector2(0.0f, 0.0f);
				uvs[(i * 4) + 1] = new Vector2(lastUv, 0.0f);
				uvs[(i * 4) + 2] = new Vector2(0.0f, 1.0f);
				uvs[(i * 4) + 3] = new Vector2(lastUv, 1.0f);
			}
			else
			{
				uvs[(i * 4) + 0] = new Vector2(0.0f, 0.0f);
				uvs[(i * 4) + 1] = new Vector2(1.0f, 0.0f);
				uvs[(i * 4) + 2] = new Vector2(0.0f, 1.0f);
				uvs[(i * 4) + 3] = new Vector2(1.0f, 1.0f);

			}
		}
		
		_mesh.Clear();
		_mesh.vertices = vertices;
		_mesh.triangles = triangles;
		_mesh.uv = uvs;
	}
	
	/// <summary>
	/// Marks setup as done and builds the cap fans with a radius of half the sprite height, so the
	/// caps match the strip's height. Vertex 0 is the center of the edge, vertex 1 the top, then
	/// arc points stepping π/N from top to bottom across a half disc; the left cap mirrors x. Each
	/// section adds the triangle (new point, center, previous point), and both caps share one
	/// triangle array.
	/// </summary>
	public void CreateMesh()
	{
		_setup = true;
		
		CreateCenterMesh();

		_cornerRadius = _spriteHeight / 2f;
		
		int numOfVertices = 2 + _numRoundedCornerSections;
		
		Vector3[] leftVertices = null;
		if (_leftIsRounded)
		{
			leftVertices = new Vector3[numOfVertices];
		}
		Vector3[] rightVertices  = new Vector3[numOfVertices];
		
		int[] triangles = new int[(_numRoundedCornerSections  * 6)];
		
		int vertexIndex = -1;
		int triangleIndex =  -1;
		
		if (_leftIsRounded)
		{
			leftVertices[++vertexIndex] = new Vector3(0f, _spriteHeight / 2f, 0f);
			rightVertices[vertexIndex] = leftVertices[vertexIndex];
		}
		else
		{
			rightVertices[++vertexIndex] = new Vector3(0f, _spriteHeight / 2f, 0f);
		}
			
		int firstVertexIndex = vertexIndex;
		Vector3 center = rightVertices[vertexIndex];
		
		if (_leftIsRounded)
		{
			leftVertices[++vertexIndex] = new Vector3(0f, _spriteHeight, 0f);
			rightVertices[vertexIndex] = leftVertices[vertexIndex];
		}
		else
		{
			rightVertices[++vertexIndex] = new Vector3(0f, _spriteHeight, 0f);
		}
		
		int lastVertex = vertexIndex;
		int lastVertex2 = lastVertex;
		
		float angleStart = Mathf.PI * 0.5f;
		float angleStep = -Mathf.PI / _numRoundedCornerSections;
		
		for (int i = 0; i < _numRoundedCornerSections; i++)
		{
			float x = Mathf.Cos(angleStart + angleStep * (i + 1)) * _cornerRadius;
			float y = Mathf.Sin(angleStart + angleStep * (i + 1)) * _cornerRadius;
			
			if (_leftIsRounded)
			{
				leftVertices[++vertexIndex] = new Vector3(-x, y, 0f) + center;
				rightVertices[vertexIndex] = new Vector3(x, y, 0) + center;
			}
			else
			{
				rightVertices[++vertexIndex] = new Vector3(x, y, 0) + center;
			}
			
			triangles[++triangleIndex] = vertexIndex;
			triangles[++triangleIndex] = firstVertexIndex;
			triangles[++triangleIndex] = lastVertex2;
			
			lastVertex2 = vertexIndex;
		}
		
		if (_leftIsRounded)
		{
			_leftMesh.vertices = leftVertices;
			_leftMesh.triangles = triangles;
		}
		
		_rightMesh.vertices = rightVertices;
		_rightMesh.triangles = triangles;
	}

	/// <summary>
	/// Releases the materials and meshes this component created and nulls each reference.
	/// </summary>
	void OnDestroy()
	{
		if (_materials != null)
		{
			for (int i = 0; i < _materials.Length; i++)
			{
				if (_materials[i] != null)
				{
					Destroy(_materials[i]);
					_materials[i] = null;
				}
			}

			_materials = null;
		}

		if (_defaultMat != null)
		{
			Destroy(_defaultMat);
			_defaultMat = null;
		}

		if (_mesh != null)
		{
			Destroy(_mesh);
			_mesh = null;
		}

		if (_leftMesh != null)
		{
			Destroy(_leftMesh);
			_leftMesh = null;
		}

		if (_rightMesh != null)
		{
			Destroy(_rightMesh);
			_rightMesh = null;
		}
	}
	
	/// <summary>
	/// Sets _CurrentTime on every bar material; _materials must be filled, which happens during
	/// Start's setup, and it is nulled in OnDestroy.
	/// </summary>
	public void SetBarAnimation(float t)
	{
		for (int i = 0; i < _materials.Length; i++)
		{
			_materials[i].SetFloat("_CurrentTime", t);
		}
	}
}
