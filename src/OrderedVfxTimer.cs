/*
 * Cycles through groups of GameObjects, showing each group for its _time seconds, then hiding it
 * and moving on to the next group, wrapping around for as long as the coroutine runs. OnEnable
 * hides every group and starts the cycle. ToggleVfx hides everything when alpha is below 1 and
 * restarts the cycle otherwise. After AddSlotMachineCallbacks, a slot machine load hands control
 * to the machine's spin-idle toggle event. While that holds, only calls marked fromSlotMachine can
 * restart the cycle, and unloading the machine gives control back.
 */
using System;
using System.Collections;
using UnityEngine;

public class OrderedVfxTimer : MonoBehaviour
{
    [Serializable]
    public class VfxTimePair
    {
        public GameObject[] _vfx;
        public float _time;
    }
    public VfxTimePair[] _vfx;
	
    Coroutine _vfxCor;
    /// <summary>
    /// True between a machine load and its unload; while true, the public ToggleVfx cannot restart
    /// the cycle unless fromSlotMachine is set.
    /// </summary>
    bool _inSlotMachine;
    
    void OnEnable()
    {
        HideAllVfx();
        _vfxCor = StartCoroutine(PlayVfxCor());
    }

    void OnDisable()
    {
        if (_vfxCor != null)
        {
            StopCoroutine(_vfxCor);
        }
    }

    void OnDestroy()
    {
        if (SlotMachine.instance != null)
        {
            SlotMachine.instance.OnLoad -= OnMachineLoad;
            SlotMachine.instance.OnBeforeDisable -= OnMachineUnload;
            // The spin-idle handler is only attached while _inSlotMachine is true, so it is only
            // removed then.
            if (_inSlotMachine)
            {
                SlotMachine.instance._uiManagerSlotMachine._onSpinIdleVfxToggled -= ToggleVfx;
            }
        }
    }

    /// <summary>
    /// Needs SlotMachine.instance to exist when called; OnDestroy removes both handlers.
    /// </summary>
    public void AddSlotMachineCallbacks()
    {
        SlotMachine.instance.OnLoad += OnMachineLoad;
        SlotMachine.instance.OnBeforeDisable += OnMachineUnload;
    }
	
    void OnMachineLoad(SlotMachineThemeConfig config)
    {
        // Hides the cycle first, so it starts hidden until the spin-idle event turns it back on.
        ToggleVfx(false);
        SlotMachine.instance._uiManagerSlotMachine._onSpinIdleVfxToggled += ToggleVfx;
        _inSlotMachine = true;
    }
	
    void OnMachineUnload()
    {
        // Cleared before ToggleVfx(true), so the restart below is not blocked.
        _inSlotMachine = false;
        SlotMachine.instance._uiManagerSlotMachine._onSpinIdleVfxToggled -= ToggleVfx;
        ToggleVfx(true);
    }

    IEnumerator PlayVfxCor()
    {
        int index = 0;
        while (true)
        {
            // Needs at least one group, because _vfx[0] is read on the first pass.
            for (int i = 0, n = _vfx[index]._vfx.Length; i < n; i++)
            {
                _vfx[index]._vfx[i].SetActive(true);
            }

            yield return new WaitForSeconds(_vfx[index]._time);
			
            for (int i = 0, n = _vfx[index]._vfx.Length; i < n; i++)
            {
                _vfx[index]._vfx[i].SetActive(false);
            }
			
            // With three groups, the order is 0, 1, 2, 0, 1, and so on.
            index++;
            if (index >= _vfx.Length)
            {
                index = 0;
            }
        }
    }

    void ToggleVfx(bool active)
    {
        ToggleVfx(active ? 1 : 0, true);
    }
	
    public void ToggleVfx(float rootAlpha, bool fromSlotMachine = false)
    {
        // For example, an alpha of 0.5 stops the cycle and hides everything, while 1 starts it
        // only if no cycle is running.
        if (rootAlpha < 1f)
        {
            if (_vfxCor != null)
            {
                StopCoroutine(_vfxCor);
                // Set to null so that a later alpha of 1 sees no running cycle and starts a new
                // one.
                _vfxCor = null;
            }
            HideAllVfx();
        }
        else if (_vfxCor == null)
        {
            if (!_inSlotMachine || fromSlotMachine)
            {
                _vfxCor = StartCoroutine(PlayVfxCor());
            }
        }
    }

    void HideAllVfx()
    {
        for (int i = 0, n = _vfx.Length; i < n; i++)
        {
            for (int j = 0, m = _vfx[i]._vfx.Length; j < m; j++)
            {
                _vfx[i]._vfx[j].SetActive(false);
            }
        }
    }
}
