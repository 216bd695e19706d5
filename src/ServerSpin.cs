using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// One spin outcome decoded from the server's byte layout, optionally chained to follow-up spins
/// through _nextSpin.
/// </summary>
public sealed class ServerSpin
{
	public enum ExtraDataType
	{
		SymbolReplacement,
		LockedReel,
		CustomAllSymbolTypeReplace,
		RsmSpin,
		FreeSpinReelStripPick,
		ReelShift,
		SymbolClusters,
		CustomRandomSymbols,
		CustomFreeSpinSymbolReward,
		ExpandingSymbols,
		JackpotSymbolData,
		InstaPayJackpotData,
		SpecialSpinTag
	}

	public enum SpecialSpinTag
	{
		None,
	}

	public bool _paidSpin;

	public byte[] _reelIndexes;

	public SymbolValue[] _symbolReplacements;

	public int _newlyLockedReel;

	public int _rsmSpinIndex;

	public int[] _rsmMidSpinOutcomeIndexes;

	public SymbolValue _allSymbolTypeReplace;

	public SymbolValue _freeSpinsReelStripPickSymbol;

	public int _reelShiftRemovedReel;

	public SymbolValue[] _reelShiftNewReelSymbols;

	public SymbolValue _clusterSymbol;

	public byte[] _bonusWheelSelections;

	public List<SymbolPosition[]> _clusters;

	public SymbolPosition[] _changedSymbols;

	public byte[] _expandReels;

	public byte[] _prizeIndexes;

	public SpecialSpinTag _specialSpinTag;

	public ServerSpin _nextSpin;

	/// <summary>
	/// Low seven bits of the first byte hold the count of extra data blocks; the top bit marks a
	/// paid spin.
	/// </summary>
	private const byte MASK_EXTRA_DATA_LENGTH = 127;

	public static int _lastSize;

	public int _idx;

	public int _sequenceIdx;

	public ushort _winSizeRatioShort;

	public ushort _winSizeRatioAltShort;

	private bool _usedAltForVerify;

	public byte _minigamePlays;

	public byte _freeSpins;
	
	public bool _isFtue;

	public ServerSpin()
	{
	}

	public ServerSpin(byte[] b, int i, int numReels)
	{
		int num = i;
		// Layout: flag/count byte, one stop byte per reel, two win-ratio bytes, free spins,
		// FTUE/minigame byte, then the extra blocks.
		byte b2 = b[i++];
		_paidSpin = (((b2 >> 7) & 1) == 1);
		byte b3 = (byte)(b2 & 0x7F);
		_reelIndexes = new byte[numReels];
		for (int j = 0; j < numReels; j++)
		{
			_reelIndexes[j] = b[i++];
		}
		byte[] array = new byte[2]
		{
			b[i++],
			b[i++]
		};
		_winSizeRatioShort = BitConverter.ToUInt16(array, 0);
		// Rereads the same two bytes straight from the buffer as a consistency check of the copied
		// value.
		if (BitConverter.ToUInt16(b, i - 2) != _winSizeRatioShort)
		{
			throw new Exception("ToUInt16");
		}
		_freeSpins = b[i++];
		b2 = b[i++];
		_isFtue = (((b2 >> 7) & 1) == 1);
		_minigamePlays = (byte)(b2 & 0x7F);
		// -1 means no RSM block was present.
		_rsmSpinIndex = -1;
		for (int k = 0; k < b3; k++)
		{
			byte b4 = b[i++];
			switch (b4)
			{
				case 0:
				{
					byte b6 = b[i++];
					_symbolReplacements = new SymbolValue[b6];
					for (int l = 0; l < b6; l++)
					{
						_symbolReplacements[l] = (SymbolValue)b[i++];
					}
					break;
				}
				case 1:
					_newlyLockedReel = b[i++];
					break;
				case 2:
					_allSymbolTypeReplace = (SymbolValue)b[i++];
					break;
				case 3:
				{
					_rsmSpinIndex = b[i++];
					byte b7 = b[i++];
					List<int> list = new List<int>();
					for (int m = 0; m < b7; m++)
					{
						list.Add(b[i++]);
					}
					_rsmMidSpinOutcomeIndexes = list.ToArray();
					break;
				}
				case 4:
					_freeSpinsReelStripPickSymbol = (SymbolValue)b[i++];
					break;
				case 5:
				{
					_reelShiftRemovedReel = b[i++];
					byte b8 = b[i++];
					_reelShiftNewReelSymbols = new SymbolValue[b8];
					for (int n = 0; n < b8; n++)
					{
						_reelShiftNewReelSymbols[n] = (SymbolValue)b[i++];
					}
					break;
				}
				case 6:
				{
					_clusterSymbol = (SymbolValue)b[i++];
					byte b9 = b[i++];
					_clusters = new List<SymbolPosition[]>();
					for (int num2 = 0; num2 < b9; num2++)
					{
						// Each cluster length is read first; all column bytes then all row bytes
						// follow as two parallel arrays shared by every cluster.
						_clusters.Add(new SymbolPosition[b[i++]]);
					}
					byte b10 = b[i++];
					byte[] array2 = new byte[b10];
					for (int num3 = 0; num3 < b10; num3++)
					{
						array2[num3] = b[i++];
					}
					byte[] array3 = new byte[b10];
					for (int num4 = 0; num4 < b10; num4++)
					{
						array3[num4] = b[i++];
					}
					int num5 = 0;
					for (int num6 = 0; num6 < b9; num6++)
					{
						for (int num7 = 0; num7 < _clusters[num6].Length; num7++)
						{
							_clusters[num6][num7] = new SymbolPosition(array2[num5 + num7], array3[num5 + num7]);
						}
						num5 += _clusters[num6].Length;
					}
					break;
				}
				case 7:
				{
					byte b5 = b[i++];
					_changedSymbols = new SymbolPosition[b5];
					for (int num8 = 0; num8 < b5; num8++)
					{
						_changedSymbols[num8] = new SymbolPosition(b[i++], b[i++]);
					}
					break;
				}
				case 8:
				{
					byte b11 = b[i++];
					_bonusWheelSelections = new byte[b11];
					for (int num9 = 0; num9 < b11; num9++)
					{
						_bonusWheelSelections[num9] = b[i++];
					}
					break;
				}
				case 9:
				{
					_expandReels = new byte[b[i++]];
					for (int num11 = 0; num11 < _expandReels.Length; num11++)
					{
						_expandReels[num11] = b[i++];
					}
					break;
				}
				case 10:
				{
					byte b12 = b[i++];
					_prizeIndexes = new byte[b12];
					_bonusWheelSelections = new byte[b12];
					for (int num12 = 0; num12 < b12; num12++)
					{
						_prizeIndexes[num12] = b[i++];
						_bonusWheelSelections[num12] = b[i++];
					}
					break;
				}
				case 11:
				{
					byte b13 = b[i++];
					_prizeIndexes = new byte[b13];
					for (int num13 = 0; num13 < b13; num13++)
					{
						_prizeIndexes[num13] = b[i++];
					}
					byte b14 = b[i++];
					_bonusWheelSelections = new byte[b14];
					for (int num14 = 0; num14 < b14; num14++)
					{
						_bonusWheelSelections[num14] = b[i++];
					}
					_clusters = new List<SymbolPosition[]>();
					byte b15 = b[i++];
					SymbolPosition[] array4 = new SymbolPosition[b15];
					for (int num15 = 0; num15 < b15; num15++)
					{
						array4[num15] = new SymbolPosition(b[i++], b[i++]);
					}
					_clusters.Add(array4);
					break;
				}
				case 12:
					_specialSpinTag = (SpecialSpinTag)b[i++];
					break;
				// An unknown block type stops decoding at once and leaves _lastSize from the
				// previous spin.
				default:
					return;
			}
		}
		// Bytes consumed for this spin, so the caller can step to the next one.
		_lastSize = i - num;
	}

	public static byte[] ExtractChecksumFromBytes(byte[] bytes, int length)
	{
		byte[] array = new byte[8];
		int num = 0;
		// The checksum is the final eight bytes of the given length.
		int num2 = length - 8;
		while (num < 8)
		{
			array[num] = bytes[num2];
			num++;
			num2++;
		}
		return array;
	}

	public static byte[] CreateChecksumFromBytes(byte[] bytes, int length)
	{
		// Overwrites the last eight bytes with 0..7 before hashing, so the input buffer is
		// changed.
		int num = length - 8;
		int num2 = 0;
		while (num < length)
		{
			bytes[num] = (byte)num2;
			num++;
			num2++;
		}
		return SimpleHash.HashConstantLength(bytes);
	}

	public static byte[] CreateChecksumFromMemoryStream(MemoryStream ms)
	{
		long position = ms.Position;
		for (int i = 0; i < 8; i++)
		{
			ms.WriteByte((byte)i);
		}
		byte[] array = SimpleHash.HashConstantLength(ms.ToArray());
		// The eight placeholder bytes are rewritten with the hash itself, leaving the stream
		// position after it.
		ms.Position = position;
		byte[] array2 = array;
		foreach (byte value in array2)
		{
			ms.WriteByte(value);
		}
		return array;
	}

	public string GetJsonDump()
	{
		return JsonFx.Json.JsonWriter.Serialize(this).Replace("\"", "'");
	}

	public string PaidOrFree()
	{
		return (!_paidSpin) ? "free" : "paid";
	}

	public double GetRoundedWinRatio()
	{
		// The ratio is stored in hundredths: 250 gives 2.5.
		return (double)(int)(_usedAltForVerify ? _winSizeRatioAltShort : _winSizeRatioShort) / 100.0;
	}

	public double GetRoundedWinRatioAlternate()
	{
		return (double)(int)_winSizeRatioAltShort / 100.0;
	}

	public double GetRoundedWinRatioForSequence()
	{
		double num = GetRoundedWinRatio();
		for (ServerSpin serverSpin = _nextSpin; serverSpin != null; serverSpin = serverSpin._nextSpin)
		{
			num += serverSpin.GetRoundedWinRatio();
		}
		return num;
	}

	public void VerifyWinRatio(double winRatio, bool useAltWinRatio = false)
	{
		if (SlotMachine.instance._editReelMode)
		{
			return;
		}
		// Rounds to hundredths and clamps to the ushort range: 3.456 becomes 346.
		ushort val = (ushort)Math.Min(Math.Round(winRatio * 100.0), 65535.0);
		string text = null;
		string sub = null;
		ushort num = useAltWinRatio ? _winSizeRatioAltShort : _winSizeRatioShort;
		// Remembered so GetRoundedWinRatio later reports the same field that was checked.
		_usedAltForVerify = useAltWinRatio;
		if (val != num)
		{
			string currentSpinReelIndexes = ServerSpinsManager.GetCurrentSpinReelIndexes();
			text = "theme=" + SlotMachine.instance._themeId + ", idx=" + _idx + ", seqIdx=" + _sequenceIdx + ", ftue=" + ServerSpinsManager.InFtueSpins + ", reelIndexes=" + currentSpinReelIndexes;
			sub = "ServerSpin.VerifyWinRatio";
			FC.Debug.LogError("ServerSpin.VerifyWinRatio: Mismatch! expected=" + num + " actual=" + val + ", " + text);
			if (_sequenceIdx > 0)
			{
				ServerSpin spinAtIndex = ServerSpinsManager.GetSpinAtIndex(_idx);
				FC.Debug.Log("SpinJson (sIdx=" + _sequenceIdx + "): " + spinAtIndex.GetJsonDump());
			}
			else
			{
				FC.Debug.Log("SpinJson: " + GetJsonDump());
			}
			ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
			// After one mismatch every later spin is tracked too.
			Brain._trackEverySpin = true;
		}
		else
		{
			sub = "ServerSpin.LogEverySpin";
		}
		if (Brain._trackEverySpin)
		{
			TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.verbose);
			trackingEvent.val = num;
			trackingEvent.val2 = val;
			trackingEvent.sub6 = sub;
			trackingEvent.success = false;
			trackingEvent.txt_val = text;
			TrackingEngine.UploadEvent(trackingEvent, true);
		}
	}

	public override string ToString()
	{
		return PaidOrFree() + " winRatio= " + GetRoundedWinRatio().ToString("N2") + " nextSpin=" + ((_nextSpin != null) ? _nextSpin.PaidOrFree() : string.Empty);
	}
}
