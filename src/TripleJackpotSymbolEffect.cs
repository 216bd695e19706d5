using UnityEngine;
using System.Collections;

//This class animates the symbol highlights in the jackpot sequence
public class TripleJackpotSymbolEffect : MonoBehaviour
{
	//The jackpot symbol sprites
	public tk2dSprite[] _jackpotSymbols;

	//Private objects for animation, needs per material access
	Material[] _symbolHighlightsMats;
	/// <summary>
	/// These are the symbols' shared materials, restored by SetGrey and SetNormal; only the
	/// highlight copies belong to this component.
	/// </summary>
	Material[] _symbolGreyMats;

	//The inspector shader and mask tex
	public Shader _shader;
	public Texture _mask;

	//Do a test
	public bool _testEffect;

	//If true, will shrink symbols for widescreen
	public bool _autoWidescreen;

	//If true, symbols are only set back to normal colour instead of flashing
	public bool _setGreyOnly;

	//Are we animating the symbol highlights?
	bool _animateSymbolHighlights;
	int _animationCounter;

	//Called on awake
	void Awake()
	{
		//Create needed arrays
		int arrayLength = _jackpotSymbols.Length;
		_symbolHighlightsMats = new Material[arrayLength];
		_symbolGreyMats = new Material[arrayLength];

		//Loop through the symbols
		for (int i = 0; i < arrayLength; i++)
		{
			//Save the original material
			_symbolGreyMats[i] = _jackpotSymbols[i].GetComponent<Renderer>().sharedMaterial;

			//Get the new mat
			Renderer r = _jackpotSymbols[i].GetComponent<Renderer>();
			// A copy per symbol, so scrolling _ScrollU on one symbol leaves the others and the
			// shared material alone.
			Material newMat = new Material(r.sharedMaterial);

			//Don't save the mat
			newMat.hideFlags = HideFlags.DontSave;

			//Add the shader
			newMat.shader = _shader;

			//Set the mask texture
			newMat.SetTexture("_MaskTex", _mask);

			//Save the mat
			_symbolHighlightsMats[i] = newMat;

			//Enable UV!
			_jackpotSymbols[i].SetUv2 = true;

			//Set symbols to grey
			SetGrey(i);
		}
	}

	//Set to color flashing
	void SetColorFlashing(int index)
	{
		//Set the mat
		_jackpotSymbols[index].GetComponent<Renderer>().sharedMaterial = _symbolHighlightsMats[index];

		//Set the color to white, 100% alpha
		_jackpotSymbols[index].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	//Set to grey
	void SetGrey(int index)
	{
		//Set the mat
		_jackpotSymbols[index].GetComponent<Renderer>().sharedMaterial = _symbolGreyMats[index];

		//Set the color to grey, 100% alpha
		_jackpotSymbols[index].color = new Color(0.55f, 0.55f, 0.55f, 1.0f);
	}

	//Set to normal
	void SetNormal(int index)
	{
		//Set the mat
		_jackpotSymbols[index].GetComponent<Renderer>().sharedMaterial = _symbolGreyMats[index];

		//Set the color to white, 100% alpha
		_jackpotSymbols[index].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	//Start
	void Start()
	{
		//If we are testing, run the effect!
		if (_testEffect)
		{
			// Test mode lights the three symbols one per second and stops the scroll two seconds
			// later.
			StartCoroutine(DelayedStartCor());
		}

		//If we are not widescreen and in a tablet situation, move the sprite
		//closer together
		if (!Brain._widescreen && _autoWidescreen)
		{
			// Index 1 and 2 are used directly, so tablet mode needs at least three symbols.
			SetTabletMode();
		}
	}

	//Test corotuine!
	IEnumerator DelayedStartCor()
	{
		//Wait for 1 seconds!
		yield return new WaitForSeconds(1.0f);

		//Animate
		Animate();

		//Wait
		yield return new WaitForSeconds(1.0f);

		//Animate
		Animate();

		//Wait
		yield return new WaitForSeconds(1.0f);

		//Animate
		Animate();

		//Wait
		yield return new WaitForSeconds(2.0f);

		//Stop
		_animateSymbolHighlights = false;
	}

	//Animate symbols
	protected IEnumerator AnimateSymbolHighlight(Material mat, float offset, float scrollModifier = -0.6f)
	{
		//We are animating
		_animateSymbolHighlights = true;

		//Reset positions
		float x = 0.6f + offset;

		//No colour scroll var
		float colorScrollT = 0.0f;
		// One shared flag ends every running highlight coroutine at once, after which each resets
		// its material.
		while (_animateSymbolHighlights)
		{
			//Update colour scroll
			colorScrollT += Time.deltaTime;

			//_ScrollU
			mat.SetFloat ("_ScrollU", x);

			//Update
			x += Time.deltaTime * scrollModifier;

			//Wait for frame
			yield return 0;
		}

		//Reset colour
		mat.SetFloat ("_ColorScroll", 0.0f);

		//Reset value
		mat.SetFloat ("_ScrollU", 0.6f);
	}

	//Set tablet mode for this
	public void SetTabletMode()
	{
		//Loop through all symbols
		for (int i = 0; i < _jackpotSymbols.Length; i++)
		{
			//Set their scale
			_jackpotSymbols[i].transform.localScale = new Vector3(0.35f, 0.35f, 1.0f);
		}

		//Set the local transform
		_jackpotSymbols[1].transform.localPosition = new Vector3(90.0f, 0.0f, 0.0f);
		// Symbol 0 keeps its position; the others are spaced 90 units apart at 35% scale.
		_jackpotSymbols[2].transform.localPosition = new Vector3(180.0f, 0.0f, 0.0f);
	}

	//Animate start
	public void Animate()
	{
		//If we can animate
		if (_animationCounter < _symbolHighlightsMats.Length)
		{
			if (_setGreyOnly)
			{
				// Grey-only mode brings the symbol back to full colour on its original material
				// with no scrolling highlight.
				SetNormal(_animationCounter);
			}
			else
			{
				//Set the symbol mat to highlights
				SetColorFlashing(_animationCounter);

				//Animate the highlights for providing offset and speed.
				StartCoroutine(AnimateSymbolHighlight(_symbolHighlightsMats[_animationCounter], 0.0f, -0.3f));
			}

			//Update anim counter
			_animationCounter++;
		}
	}

	//Animate stop
	public void StopAnimation()
	{
		//Loop through every object and set to the lowest
		for (int i = 0; i < _jackpotSymbols.Length; i++)
		{
			//Set to grey
			SetGrey(i);
		}

		//Restart anim counter
		_animationCounter = 0;

		//We are not animating
		_animateSymbolHighlights = false;
	}

	//Script destruction, destroy used materals
	void OnDestroy()
	{
		if (_symbolHighlightsMats != null)
		{
			for (int i = 0, length = _symbolHighlightsMats.Length; i < length; i++)
			{
				if (_symbolHighlightsMats[i] != null)
				{
					Destroy(_symbolHighlightsMats[i]);
					// Only the copies made in Awake are destroyed; the original shared materials
					// are left in place.
					_symbolHighlightsMats[i] = null;
				}
			}
		}
	}
}
