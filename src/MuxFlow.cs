/*
 * Runs every FlowMechanics listed in Settings at the same time and finishes only when all of them
 * have finished. Each child is wrapped by CorWrapper, which registers it in _runningMechanics
 * before it starts and removes it after it ends; the main coroutine polls that list once per
 * frame. The children's ShouldRun is not consulted here. An empty list ends after the first check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MuxFlow : FlowMechanics
{
  [Serializable]
  public class Settings
  {
    public List<FlowMechanics> _mechanics = new List<FlowMechanics>();
  }

  public Settings _settings = new Settings();

  #region State

  List<FlowMechanics> _runningMechanics = new List<FlowMechanics>();

  #endregion

  public override IEnumerator ReelsHaveStopped()
  {
    _runningMechanics.Clear();

    foreach (var mechanics in _settings._mechanics)
    {
      StartCoroutine(CorWrapper(mechanics));
    }

    while (_runningMechanics.Count > 0)
    {
      yield return null;
    }
  }

  /// <summary>
  /// Adds before starting and removes after completion; Remove takes out only one entry, so a
  /// mechanic listed twice is tracked once per run.
  /// </summary>
  IEnumerator CorWrapper(FlowMechanics mechanics)
  {
    _runningMechanics.Add(mechanics);

    IEnumerator cor = mechanics.ReelsHaveStopped();
    yield return StartCoroutine(cor);

    _runningMechanics.Remove(mechanics);
  }
}
