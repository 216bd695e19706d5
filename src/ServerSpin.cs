/*
 * Decodes one server-supplied spin record from a byte buffer and checks the client's computed win
 * against the server's. The constructor reads a fixed header, one stop index per reel and a list
 * of typed extra blocks, stores each block's payload in public fields and records the bytes
 * consumed in _lastSize. Spins chain through _nextSpin, and GetRoundedWinRatioForSequence sums the
 * ratios along that chain. Both checksum helpers put placeholder bytes 0 to 7 in the eight-byte
 * checksum slot before hashing. VerifyWinRatio compares a computed ratio with the stored
 * hundredths, then logs and tracks any mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

public sealed class ServerSpin
{
	/// <summary>
	/// In declaration order SymbolReplacement is 0 and SpecialSpinTag is 12, the same numbers the
	/// constructor's block type cases use.
	/// </summary>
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

	private const byte MASK_EXTRA_DATA_LENGTH = 127;

	/// <summary>
	/// The field is static, so it holds the size of whichever record was parsed last on any
	/// instance. It is not updated when an unknown block type ends parsing early.
	/// </summary>
	public static int _lastSize;

	public int _idx;

	public int _sequenceIdx;

	/// <summary>
	/// The win ratio is kept in hundredths, so 250 reads back as 2.50 from GetRoundedWinRatio.
	/// </summary>
	public ushort _winSizeRatioShort;

	public ushort _winSizeRatioAltShort;

	/// <summary>
	/// VerifyWinRatio sets this, so GetRoundedWinRatio reports whichever ratio was last verified.
	/// </summary>
	private bool _usedAltForVerify;

	public byte _minigamePlays;

	public byte _freeSpins;
	
	public bool _isFtue;

	public ServerSpin()
	{
	}

	public ServerSpin(byte[] b, int i, int numReels)
	{
		int startIndex = i;
		byte packedByte = b[i++];
		// For example, header 0x83 sets _paidSpin and gives three extra blocks, since 0x83 >> 7 is
		// 1 and 0x83 & 127 is 3.
		_paidSpin = (((packedByte >> 7) & 1) == 1);
		byte extraBlockCount = (byte)(packedByte & MASK_EXTRA_DATA_LENGTH);
		// There is one byte per reel, so numReels must match the count the record was written
		// with, or every later field shifts.
		_reelIndexes = new byte[numReels];
		for (int j = 0; j < numReels; j++)
		{
			_reelIndexes[j] = b[i++];
		}
		byte[] winRatioBytes = new byte[2]
		{
			b[i++],
			b[i++]
		};
		_winSizeRatioShort = BitConverter.ToUInt16(winRatioBytes, 0);
		if (BitConverter.ToUInt16(b, i - 2) != _winSizeRatioShort)
		{
			throw new Exception("ToUInt16");
		}
		_freeSpins = b[i++];
		packedByte = b[i++];
		_isFtue = (((packedByte >> 7) & 1) == 1);
		_minigamePlays = (byte)(packedByte & 0x7F);
		_rsmSpinIndex = -1;
		// Each block starts with a type byte; its payload length depends on the type and on the
		// count bytes inside it.
		for (int k = 0; k < extraBlockCount; k++)
		{
			byte blockType = b[i++];
			switch (blockType)
			{
				case 0:
				{
					byte replacementCount = b[i++];
					_symbolReplacements = new SymbolValue[replacementCount];
					for (int l = 0; l < replacementCount; l++)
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
					byte outcomeCount = b[i++];
					List<int> outcomeIndexes = new List<int>();
					for (int m = 0; m < outcomeCount; m++)
					{
						outcomeIndexes.Add(b[i++]);
					}
					_rsmMidSpinOutcomeIndexes = outcomeIndexes.ToArray();
					break;
				}
				case 4:
					_freeSpinsReelStripPickSymbol = (SymbolValue)b[i++];
					break;
				case 5:
				{
					_reelShiftRemovedReel = b[i++];
					byte newSymbolCount = b[i++];
					_reelShiftNewReelSymbols = new SymbolValue[newSymbolCount];
					for (int n = 0; n < newSymbolCount; n++)
					{
						_reelShiftNewReelSymbols[n] = (SymbolValue)b[i++];
					}
					break;
				}
				case 6:
				{
					_clusterSymbol = (SymbolValue)b[i++];
					byte clusterCount = b[i++];
					_clusters = new List<SymbolPosition[]>();
					// Cluster sizes come first, then all first coordinates, then all second
					// coordinates. For example, sizes 2 and 3 with five positions give cluster 0
					// entries 0 to 1 and cluster 1 entries 2 to 4, tracked by offset.
					for (int c = 0; c < clusterCount; c++)
					{
						_clusters.Add(new SymbolPosition[b[i++]]);
					}
					byte positionCount = b[i++];
					byte[] columns = new byte[positionCount];
					for (int j = 0; j < positionCount; j++)
					{
						columns[j] = b[i++];
					}
					byte[] rows = new byte[positionCount];
					for (int j = 0; j < positionCount; j++)
					{
						rows[j] = b[i++];
					}
					int offset = 0;
					for (int c = 0; c < clusterCount; c++)
					{
						for (int p = 0; p < _clusters[c].Length; p++)
						{
							_clusters[c][p] = new SymbolPosition(columns[offset + p], rows[offset + p]);
						}
						offset += _clusters[c].Length;
					}
					break;
				}
				case 7:
				{
					byte changedCount = b[i++];
					_changedSymbols = new SymbolPosition[changedCount];
					for (int j = 0; j < changedCount; j++)
					{
						// C# evaluates arguments left to right, so the first byte of each pair
						// becomes the first SymbolPosition argument.
						_changedSymbols[j] = new SymbolPosition(b[i++], b[i++]);
					}
					break;
				}
				case 8:
				{
					byte selectionCount = b[i++];
					_bonusWheelSelections = new byte[selectionCount];
					for (int j = 0; j < selectionCount; j++)
					{
						_bonusWheelSelections[j] = b[i++];
					}
					break;
				}
				case 9:
				{
					_expandReels = new byte[b[i++]];
					for (int j = 0; j < _expandReels.Length; j++)
					{
						_expandReels[j] = b[i++];
					}
					break;
				}
				case 10:
				{
					byte prizeCount = b[i++];
					_prizeIndexes = new byte[prizeCount];
					// Here prize indexes and selections come interleaved as pairs, while type 11
					// stores them as two separate lists.
					_bonusWheelSelections = new byte[prizeCount];
					for (int j = 0; j < prizeCount; j++)
					{
						_prizeIndexes[j] = b[i++];
						_bonusWheelSelections[j] = b[i++];
					}
					break;
				}
				case 11:
				{
					byte prizeCount = b[i++];
					_prizeIndexes = new byte[prizeCount];
					for (int j = 0; j < prizeCount; j++)
					{
						_prizeIndexes[j] = b[i++];
					}
					byte selectionCount = b[i++];
					_bonusWheelSelections = new byte[selectionCount];
					for (int j = 0; j < selectionCount; j++)
					{
						_bonusWheelSelections[j] = b[i++];
					}
					// This replaces any clusters from an earlier type 6 block with this block's
					// single position list.
					_clusters = new List<SymbolPosition[]>();
					byte positionCount = b[i++];
					SymbolPosition[] positions = new SymbolPosition[positionCount];
					for (int j = 0; j < positionCount; j++)
					{
						positions[j] = new SymbolPosition(b[i++], b[i++]);
					}
					_clusters.Add(positions);
					break;
				}
				case 12:
					_specialSpinTag = (SpecialSpinTag)b[i++];
					break;
				default:
					return;
			}
		}
		_lastSize = i - startIndex;
	}

	public static byte[] ExtractChecksumFromBytes(byte[] bytes, int length)
	{
		// This copies the last eight bytes of the first length bytes.
		byte[] checksum = new byte[8];
		int i = 0;
		int source = length - 8;
		while (i < 8)
		{
			checksum[i] = bytes[source];
			i++;
			source++;
		}
		return checksum;
	}

	public static byte[] CreateChecksumFromBytes(byte[] bytes, int length)
	{
		// The slot is overwritten in place with 0 to 7, the same placeholder
		// CreateChecksumFromMemoryStream hashes, so the caller's buffer changes. The hash covers
		// the whole array, not just the first length bytes.
		int target = length - 8;
		int placeholder = 0;
		while (target < length)
		{
			bytes[target] = (byte)placeholder;
			target++;
			placeholder++;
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
		// ToArray returns the whole stream whatever its Position, so the hash includes the
		// placeholder. Restoring the position then lets the hash bytes overwrite that placeholder.
		byte[] hash = SimpleHash.HashConstantLength(ms.ToArray());
		ms.Position = position;
		foreach (byte value in hash)
		{
			ms.WriteByte(value);
		}
		return hash;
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
		return (int)(_usedAltForVerify ? _winSizeRatioAltShort : _winSizeRatioShort) / 100.0;
	}

	public double GetRoundedWinRatioAlternate()
	{
		return (int)_winSizeRatioAltShort / 100.0;
	}

	public double GetRoundedWinRatioForSequence()
	{
		double total = GetRoundedWinRatio();
		for (ServerSpin serverSpin = _nextSpin; serverSpin != null; serverSpin = serverSpin._nextSpin)
		{
			total += serverSpin.GetRoundedWinRatio();
		}
		return total;
	}

	public void VerifyWinRatio(double winRatio, bool useAltWinRatio = false)
	{
		if (SlotMachine.instance._editReelMode)
		{
			return;
		}
		// For example, 1.5 becomes 150, while 700 would give 70000 and is clamped to 65535 so the
		// cast cannot wrap.
		ushort val = (ushort)Math.Min(Math.Round(winRatio * 100.0), 65535.0);
		string details = null;
		string sub = null;
		ushort expected = useAltWinRatio ? _winSizeRatioAltShort : _winSizeRatioShort;
		_usedAltForVerify = useAltWinRatio;
		if (val != expected)
		{
			string currentSpinReelIndexes = ServerSpinsManager.GetCurrentSpinReelIndexes();
			details = "theme=" + SlotMachine.instance._themeId + ", idx=" + _idx + ", seqIdx=" + _sequenceIdx + ", ftue=" + ServerSpinsManager.InFtueSpins + ", reelIndexes=" + currentSpinReelIndexes;
			sub = "ServerSpin.VerifyWinRatio";
			FC.Debug.LogError("ServerSpin.VerifyWinRatio: Mismatch! expected=" + expected + " actual=" + val + ", " + details);
			// For a spin inside a sequence, the JSON logged is that of the spin ServerSpinsManager
			// returns for _idx rather than this one.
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
			// Once this is set, every later call uploads a tracking event; on a match the event
			// carries sub LogEverySpin and null details.
			Brain._trackEverySpin = true;
		}
		else
		{
			sub = "ServerSpin.LogEverySpin";
		}
		if (Brain._trackEverySpin)
		{
			TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.verbose);
			trackingEvent.val = expected;
			trackingEvent.val2 = val;
			trackingEvent.sub6 = sub;
			trackingEvent.success = false;
			trackingEvent.txt_val = details;
			TrackingEngine.UploadEvent(trackingEvent, true);
		}
	}

	public override string ToString()
	{
		return PaidOrFree() + " winRatio= " + GetRoundedWinRatio().ToString("N2") + " nextSpin=" + ((_nextSpin != null) ? _nextSpin.PaidOrFree() : string.Empty);
	}
}
